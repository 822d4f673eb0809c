/*
 * UI entry points that start the remove-ads purchase or restore earlier purchases.
 */
using UnityEngine;

public class RemoveAds : MonoBehaviour {
  public void PurchaseRemoveAds() {
    VoodooSauce.Purchase("twistyroad.removeads");
  }

  public void RestoreTransactions() {
    VoodooSauce.RestorePurchases();
  }
}
