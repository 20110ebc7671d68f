using System.Collections;
using UnityEngine;
using AppAdvisory.Ads;
using UnityEngine.Purchasing;

#if UNITY_IOS || UNITY_TVOS
using AppAdvisory.Scripts.Ads;
using UnityEngine.Purchasing.Extension;
#endif

public class OtherStoreItem : IAPStoreItem
{
    private bool isInitialised = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (isInitialised)
        {
            StartCoroutine(CR_CheckState());
        }

        switch (iapID)
        {
            case "SkipLevel":
                titleText.text = $"Skip Level {SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber}";
                break;
        }
    }

    protected void Start()
    {
        StartCoroutine(CR_CheckState());
        isInitialised = true;
    }

    public override void FinalizePurchase()
    {
        bool isHideImage = false;

        switch (iapID)
        {
            case "SkipLevel":
                if (SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber < SaveableSingleton<LevelManager>.Instance.Levels.Count)
                {
                    SaveableSingleton<LevelManager>.Instance.SkipLevel();
                }
                else
                {
                    Debug.Log("you have unlocked all levels");
                }
                isHideImage = true;
                break;
            case "NoAds":
                SaveableSingleton<AdsManager>.Instance.SetNoAdsPurchased(false);
                break;
        }

        if (UIManager.Instance.ScreenManager.CurrentModal != null)
        {
            UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
            UIManager.Instance.StoreModal.CloseSelf();
        }

        UIManager.Instance.PurchaseSuccessModal.InitSuccess(0, $"You received {titleText.text}!", iconImagePrefab, isHideImage);
    }

    public override void ProcessProduct(Product product)
    {
        if (!product.hasReceipt)
        {
            Debug.LogWarning("[OtherStoreItem]::Product processed but had no receipt. Unable to validate purchase with GameAnalytics.");
            return;
        }

#if UNITY_IOS
        bool success = AdvisoryAppleAds.OnPurchaseComplete(product);
#endif

        AnalyticsManager.Instance.LogIAPPurchase(product.metadata.isoCurrencyCode, (int)product.metadata.localizedPrice, "Other", iapID, "StoreModal", product.receipt);
    }

    protected override bool CanPurchase()
    {
        switch (iapID)
        {
            case "SkipLevel":
                //Can only skip level when pausing or at end of level
                return SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber < SaveableSingleton<LevelManager>.Instance.Levels.Count && !SaveableSingleton<GameManager>.Instance.IsInGame;
            case "NoAds":
                return !SaveableSingleton<AdsManager>.Instance.AreAdsRemoved;
            default:
                return true;
        }
    }

    private IEnumerator CR_CheckState()
    {
        yield return new WaitWhile(() => IAPManager.Instance == null);

        if (iapID == "SkipLevel")
        {
            buttonText.text = IAPManager.Instance.GetProductLocalizedPriceWithCode(iapID);
        }
        else if (iapID == "NoAds" && !SaveableSingleton<AdsManager>.Instance.AreAdsRemoved)
        {
            buttonText.text = IAPManager.Instance.GetProductLocalizedPriceWithCode(iapID);
        }
        else
        {
            buttonText.text = "Purchased";
        }
    }
}
