/*
 * Sells a coin pack through an in-app purchase. Start waits for the IAP manager, loads the product
 * data for iapID, and shows its coin amount and localized price. When the base class reports
 * success, FinalizePurchase credits data.value coins, unlocks the store modal and shows a success
 * modal, and then ProcessProduct logs the receipt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using MivoNor.Utils;
using MivoNor.Audio;
using AppAdvisory.Ads;

public class CoinStoreItem : IAPStoreItem
{
    // ---------- Fields ----------

    private ProductData data;

    // ---------- Serialized Fields ----------

    [Space(10)]
    [SerializeField] private bool removesAds = false;

    // ---------- Mono Methods ----------
    protected IEnumerator Start()
    {
        yield return new WaitWhile(() => IAPManager.Instance == null);
        data = IAPManager.Instance.GetProductData(iapID);
        // N0 adds group separators and no decimals, so 12500 shows as "12,500 Coins" under an
        // English culture.
        titleText.text = data.value.ToString("N0") + " Coins";
        buttonText.text = IAPManager.Instance.GetProductLocalizedPriceWithCode(iapID);
    }

    public override void FinalizePurchase()
    {
        // Relies on Start having loaded data, which stays null until the IAP manager existed.
        GameManager.Instance.AddCoins(data.value);
        AnalyticsManager.Instance.VirtualCurrencyReceive("Coins", data.value, "Store", iapID);

        if (UIManager.Instance.ScreenManager.CurrentModal != null)
        {
            UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
            UIManager.Instance.StoreModal.ReloadCounters();
        }

        // The remove-ads success message appears only while ads are still active, so a buyer who
        // already removed them gets the plain message.
        if (!AdsManager.Instance.AreAdsRemoved && removesAds)
        {
            UIManager.Instance.PurchaseSuccessModal.InitFreeRemoveAdsSuccess(data.value, titleText.text, iconImagePrefab);
        }
        else
        {
            UIManager.Instance.PurchaseSuccessModal.InitSuccess(data.value, $"You received {titleText.text}!", iconImagePrefab);
        }
    }

    public override void ProcessProduct(Product product)
    {
        if (!product.hasReceipt)
        {
            Debug.LogWarning("[CoinStoreItem]::Product processed but had no receipt. Unable to validate purchase with GameAnalytics.");
            return;
        }
        AnalyticsManager.Instance.LogIAPPurchase(product.metadata.isoCurrencyCode, (int)product.metadata.localizedPrice, "Store", iapID, "StoreModal", product.receipt);
    }
}
