/*
 * Receives in-app purchase callbacks through one persistent instance. On successful initialization
 * it adds localized prices to premium challenges. A completed purchase either enables premium for
 * the remove-ads product or unlocks the premium challenge matching the product ID and refreshes
 * the skin menu.
 */
using System.Xml.Schema;
using UnityEngine.Purchasing;
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Purchasing.Security;

public class Purchaser : MonoBehaviour, IPurchaseDelegate {
  public static Purchaser Instance { get; private set; }

  void Awake() {
    // Later copies are neither destroyed nor registered, so callbacks reach only the first
    // instance.
    if (Instance == null) {
      Instance = this;
      DontDestroyOnLoad(this.gameObject);

      VoodooSauce.RegisterPurchaseDelegate(this);
    }
  }

  public void OnInitializeSuccess() {
    print("IAP Inited");

    ChallengeManager.AddLocalizedPriceToPremiumChallenges();
  }

  public void OnInitializeFailure(InitializationFailureReason reason) {
    print("IAP init failed: " + reason.ToString());
  }

  public void OnPurchaseComplete(string productId) {
    if (productId == "TwistyRoad.RemoveAds" || productId == "twistyroad.removeads") {
      VoodooSauce.EnablePremium();
      
      if (GameManager.instance != null) {
        GameManager.instance.RefreshRemoveAdsButton();
      }
    } else {
      ChallengeManager.UnlockPremiumChallenge(productId);
      SkinMenuController.RefreshUnlocked();
    }
    
    print("purchase complete: " + productId);
  }

  public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) {
    print("purchase failed: " + reason.ToString());
  }
}
