/*
 * The bridge to the store's payments (the Tutti payment SDK, whose product ids are the items'
 * storeID). It gives DonatPopup the store's prices, starts purchases and restores. While a request
 * runs PurchaseNow is true, and OnChangePurchaisenowProperty tells the windows, which block the
 * screen meanwhile. Only a payment the store confirms delivers anything (DonatPopup.FinishBuy);
 * PayBilling confirms none, so a purchase ends unpaid: PurchaseNow drops back and nothing is given.
 */
using System;
using UnityEngine;
using com.dataeye.apptutti.supersdk;

public class BillingController : MonoBehaviour
{
    public static BillingController instance;

    public static event Action<bool> OnChangePurchaisenowProperty;

    private static bool purchaseNow;

    public static bool PurchaseNow
    {
        get { return purchaseNow; }
        private set
        {
            if (purchaseNow == value)
                return;
            purchaseNow = value;
            if (OnChangePurchaisenowProperty != null)
                OnChangePurchaisenowProperty(value);
        }
    }

    public BillingController()
    {
        instance = this;
        // The windows read the store's products through the SDK's singleton.
        if (Singleton<TuttiApi>.Instance == null)
            Singleton<TuttiApi>.Instance = new TuttiApi();
    }

    /// <summary>
    /// Puts the store's prices into the donate window's elements.
    /// </summary>
    public void FillDonatSettings(DonatPopup popup)
    {
        if (popup == null)
            return;
        popup.FillBillingProductsTutti();
    }

    public void BuyItem(string storeID)
    {
        if (PurchaseNow)
            return;
        if (string.IsNullOrEmpty(storeID))
        {
            Debug.LogWarning("Billing: no store id to buy");
            return;
        }
        PurchaseNow = true;
        try
        {
            if (Singleton<TuttiApi>.Instance.billingProducts.Find(p => p.storeId == storeID) == null)
                Debug.LogWarning("Billing: the store does not sell " + storeID);
            else
                Singleton<TuttiApi>.Instance.PayBilling(storeID);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        // PayBilling gives no confirmation of payment, so nothing is delivered.
        OnPurchaseFailed(storeID);
    }

    public void RestoreCompletedTransactions()
    {
        if (PurchaseNow)
            return;
        PurchaseNow = true;
        // The payment SDK keeps no list of past purchases to ask for, so nothing comes back to
        // DonatPopup.FinishRestore; the request ends as a failed one.
        Debug.LogWarning("Billing: the store has no purchases to restore");
        PurchaseNow = false;
    }

    private void OnPurchaseFailed(string storeID)
    {
        Debug.LogWarning("Billing: purchase of " + storeID + " was not paid");
        PurchaseNow = false;
    }
}
