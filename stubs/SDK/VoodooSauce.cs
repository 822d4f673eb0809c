// Stand-in for the VoodooSauce SDK (ads, analytics, A/B cohorts, billing): no ad is shown, analytics print, no cohort is known, billing answers unpaid.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public static class VoodooSauce
{
    static IPurchaseDelegate purchaseDelegate;
    static bool premium;

    public static string GetPlayerCohort() => string.Empty;
    public static string GetLocalizedProductPrice(string productId) => string.Empty;
    public static void OnGameStarted() => Debug.Log("VoodooSauce: game started");
    public static void OnGameFinished(float score) => Debug.Log("VoodooSauce: game finished, score " + score);
    public static void ShowInterstitial(Action callback, bool b) => callback?.Invoke();
    public static bool IsRewardedVideoAvailable() => true;
    public static void ShowRewardedVideo(Action<bool> callback) => callback?.Invoke(true);
    public static void ShowCrossPromo() => Debug.Log("VoodooSauce: cross promo shown");
    public static void HideCrossPromo() => Debug.Log("VoodooSauce: cross promo hidden");

    /// <summary>The store of this build is not available: the delegate hears so at once.</summary>
    public static void RegisterPurchaseDelegate(IPurchaseDelegate d)
    {
        purchaseDelegate = d;
        d.OnInitializeFailure(InitializationFailureReason.PurchasingUnavailable);
    }

    public static void Purchase(string productId) => purchaseDelegate?.OnPurchaseFailure(productId, PurchaseFailureReason.PurchasingUnavailable);
    public static void RestorePurchases() => Debug.Log("VoodooSauce: nothing to restore");
    public static void EnablePremium() => premium = true;
    public static bool IsPremium() => premium;
}

namespace VoodooSauceClasses { class Imported { } }
