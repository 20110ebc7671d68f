/*
 * Grants a fixed bundle of coins and of swap, shuffle and hint power-ups once an in-app purchase
 * of iapID succeeds, then shows a success modal and refreshes the store counters. Start waits for
 * the IAP manager before showing the localized price. The base class's success handler calls
 * FinalizePurchase and then ProcessProduct, which logs the receipt to analytics. PointOfSaleWidget
 * sets InitFromPOS so that the coin analytics name the level-over source instead of the store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using MivoNor.Audio;
using MivoNor.Utils;

public class BundleStoreItem : IAPStoreItem
{
    // ---------- Fields ----------

    private bool initFromPOS = false;

    // ---------- Serialized Fields ----------

    [Header("Bundle Settings")]
    [SerializeField] private bool removesAds = false;
    [SerializeField] private int coins;
    [SerializeField] private int swaps;
    [SerializeField] private int shuffles;
    [SerializeField] private int hints;

    // ---------- Properties ----------

    public bool InitFromPOS
    {
        get { return initFromPOS; }
        set { initFromPOS = value; }
    }

    // ---------- IAPStoreItem Methods ----------
    protected IEnumerator Start()
    {
        // Checks once per frame until the IAP manager singleton exists, because the price lookup
        // below needs it.
        yield return new WaitWhile(() => IAPManager.Instance == null);
        buttonText.text = IAPManager.Instance.GetProductLocalizedPriceWithCode(iapID);
    }

    public override void FinalizePurchase()
    {
        // A bundle with no coins logs no coin analytics, but the power-up counts are passed on
        // even when they are zero.
        if (coins > 0)
        {
            GameManager.Instance.AddCoins(coins);
            if (initFromPOS)
            {
                AnalyticsManager.Instance.VirtualCurrencyReceive("Coins", coins, "Level Over", iapID);
            }
            else
            {
                AnalyticsManager.Instance.VirtualCurrencyReceive("Coins", coins, "Store", iapID);
            }
        }
        GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Swap, swaps);
        GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Shuffle, shuffles);
        GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Hint, hints);

        // IAPStoreItem.InitiatePurchase disabled the store modal canvas while the purchase ran,
        // and this turns it back on when a modal is open.
        if (UIManager.Instance.ScreenManager.CurrentModal != null)
        {
            UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
        }

        if (removesAds)
        {
            // Passes 0 as the amount, where CoinStoreItem passes its coin value.
            UIManager.Instance.PurchaseSuccessModal.InitFreeRemoveAdsSuccess(0, titleText.text, iconImagePrefab);
        }
        else
        {
            UIManager.Instance.PurchaseSuccessModal.InitSuccess(0, $"You received {titleText.text}!", iconImagePrefab);
        }

        UIManager.Instance.StoreModal.ReloadCounters();
    }

    public override void ProcessProduct(Product product)
    {
        // Without a receipt the items are still granted, because FinalizePurchase has already run;
        // only the analytics log is skipped.
        if (!product.hasReceipt)
        {
            Debug.LogWarning("[OtherStoreItem]::Product processed but had no receipt. Unable to validate purchase with GameAnalytics.");
            return;
        }
        // The int cast truncates the price, so 4.99 is logged as 4.
        AnalyticsManager.Instance.LogIAPPurchase(product.metadata.isoCurrencyCode, (int)product.metadata.localizedPrice, "Other", iapID, "StoreModal", product.receipt);
    }
}
