/*
 * Shows a confirmation modal for purchases, rewards and a free ad-removal offer, reusing one
 * instance for all of them. Each of the three Init methods resets the flags, swaps the icon, fills
 * the subtitle and button label, then opens the modal on top of its siblings with a sound. Hide
 * reads the flags left by the last Init to choose what happens next: the no-ads call, a
 * level-select reload, or closing the daily reward screen. The IAP handlers react to IAPManager's
 * static events and detach all three handlers as soon as a success or failure arrives.
 */
using System.Collections;
using Facebook.Unity.Settings;
using UnityEngine;
using UnityEngine.Purchasing;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Analytics;
using MivoNor.Audio;
using MivoNor.Utils;
using MivoNor.UI;
using AppAdvisory.Ads;

public class PurchaseSuccessModal : UIModal
{
    #region Variables - Private - Settings
    [Header("Settings")]
    [SerializeField] private string freeAdsIapID = "FreeAds";
    #endregion

    #region Variables - Private - Elements
    [Header("Elements")]
    [SerializeField] private Transform purchaseIconContainer;
    [SerializeField] private TextMeshProUGUI subtitleText;
    [SerializeField] private TextMeshProUGUI buttonText;
    [SerializeField] private LoadingButton loadingButton;
    [SerializeField] private Button collectButton;
    #endregion

    #region Variables - Private - Sounds
    [Header("Sounds")]
    [SerializeField] private SoundHelper openSound;
    [SerializeField] private SoundHelper confirmSound;
    #endregion

    #region Variables - Private
    /// <summary>
    /// Copied from skipLevel in InitSuccess; when true, Hide exits any running game and reloads the
    /// level select screen.
    /// </summary>
    private bool reloadLevelSelectScreen;
    /// <summary>
    /// True only after InitFreeRemoveAdsSuccess ran while ads were still shown; it makes Hide take
    /// the no-ads branch and skip the other follow-ups.
    /// </summary>
    private bool freeAds;
    /// <summary>
    /// Set only by InitDailyReward; Hide then closes the daily reward screen and clears it again.
    /// </summary>
    private bool isDailyReward;
    #endregion

    /// <summary>
    /// A power-up type takes priority over amount. Without a type, amount 1500 gives "Collect
    /// 1,500" plus the coin sprite, and amount 0 gives plain "Collect". A type outside the three
    /// cases leaves the previous button text in place.
    /// </summary>
    public void InitSuccess(int amount, string title, GameObject icon, bool skipLevel = false, PowerUpType? type = null)
    {
        // The instance is reused, so a stale true left by the free-ads flow would make Hide take
        // the wrong branch.
        freeAds = false;

        reloadLevelSelectScreen = skipLevel;
        isDailyReward = false;

        // Remove old icon
        foreach (Transform child in purchaseIconContainer)
            Destroy(child.gameObject);

        // Replace icon
        GameObject newIcon = Instantiate(icon, purchaseIconContainer);
        // Forces unit scale whatever scale the icon prefab carries. Destroy above is deferred, so
        // the old icons stay until the end of the frame.
        newIcon.transform.localScale = Vector3.one;
        
        // Update UI
        subtitleText.text = title;

        if (type.HasValue)
        {
            switch (type)
            {
                case PowerUpType.Hint:
                    buttonText.text = string.Format("Collect {0} {1}", amount, "<sprite name=\"Icon - Hint\">"); 
                    break;
                case PowerUpType.Shuffle:
                    buttonText.text = string.Format("Collect {0} {1}", amount, "<sprite name=\"Icon - Shuffle\">"); 
                    break;
                case PowerUpType.Swap:
                    buttonText.text = string.Format("Collect {0} {1}", amount, "<sprite name=\"Icon - Reset\">"); 
                    break;
            }
        }
        else if (amount > 0)
        {
            // The n0 format adds thousands separators, unlike the power-up labels, which print the
            // raw number.
            buttonText.text = string.Format("Collect {0:n0} {1}", amount, "<sprite name=\"Icon - Coin\">"); 
        }
        else
            buttonText.text = "Collect";

        // Display modal
        OpenSelf(false);
        openSound.Play();
        // Moving to the last sibling draws the modal above the other UI under the same parent.
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Each positive count adds a number and its sprite to the subtitle, and zero counts are left
    /// out. For example, coins 50 and shuffles 2 give the heading line, then "50 &lt;coin&gt; 2
    /// &lt;shuffle&gt; " with a trailing space.
    /// </summary>
    public void InitDailyReward(int coins, int hints, int shuffles, int swaps, GameObject icon)
    {
        freeAds = false;

        reloadLevelSelectScreen = false;
        isDailyReward = true;

        // Remove old icon
        foreach (Transform child in purchaseIconContainer)
            Destroy(child.gameObject);

        // Replace icon
        GameObject newIcon = Instantiate(icon, purchaseIconContainer);
        newIcon.transform.localScale = Vector3.one;

        // Update UI
        subtitleText.text = "You earned your daily reward!\n";

        if (coins > 0)
            subtitleText.text += string.Format("{0} {1} ", coins, "<sprite name=\"Icon - Coin\">");

        if (hints > 0)
            subtitleText.text += string.Format("{0} {1} ", hints, "<sprite name=\"Icon - Hint\">");

        if (shuffles > 0)
            subtitleText.text += string.Format("{0} {1} ", shuffles, "<sprite name=\"Icon - Shuffle\">");

        if (swaps > 0)
            subtitleText.text += string.Format("{0} {1} ", swaps, "<sprite name=\"Icon - Reset\">");

        buttonText.text = "Collect";

        // Display modal
        OpenSelf(false);
        openSound.Play();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Here amount only picks the wording: above 0 gives "You received X!", otherwise "You received
    /// the X!". freeAds is decided by the ad check below, not reset up front.
    /// </summary>
    public void InitFreeRemoveAdsSuccess(int amount, string title, GameObject icon)
    {
        reloadLevelSelectScreen = false;
        isDailyReward = false;

        // Remove old icon
        foreach (Transform child in purchaseIconContainer)
            Destroy(child.gameObject);

        // Replace icon
        GameObject newIcon = Instantiate(icon, purchaseIconContainer);
        newIcon.transform.localScale = Vector3.one;

        // Update UI
        buttonText.text = "Collect";

        if (amount > 0)
        {
            subtitleText.text = string.Format("You received {0}!", title);
        }
        else
        {
            subtitleText.text = string.Format("You received the {0}!", title);
        }

        //IAP Free Removeads check
        if (!AdsManager.Instance.AreAdsRemoved)
        {
            // Ads are still active, so the button becomes the ad-removal offer and Hide will act
            // on it.
            freeAds = true;
            subtitleText.text += " \n Click below to Remove Ads";
            buttonText.text = "Remove Ads";
        }
        else
        {
            freeAds = false;
        }

        // Display modal
        OpenSelf(false);
        openSound.Play();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// In the free-ads branch the modal only closes. Otherwise the reload and daily-reward steps
    /// run after CloseSelf, and both can apply if both flags are set.
    /// </summary>
    public void Hide()
    {
        confirmSound.Play();


        //IAP Free Removeads check
        if (freeAds)
        {
            AdsManager.Instance.SetNoAdsPurchased(false);
            CloseSelf();
        }
        else
        {
            CloseSelf();

            if (reloadLevelSelectScreen)
            {
                // The game is exited before the level select screen loads.
                if (GameManager.Instance.IsInGame)
                {
                    GameManager.Instance.Game.ExitGame();
                }

                UIManager.Instance.LevelSelectScreen.LoadScreen(false);
            }

            if (isDailyReward)
            {
                UIManager.Instance.DailyRewardScreen.CloseSelf();
                UIManager.Instance.LevelSelectScreen.LoadScreen(true);
                isDailyReward = false;
            }
        }
    }

    #region Functions - Private - IAP
    private void InitFreeAds()
    {
        if (IAPManager.Instance != null)
        {
            loadingButton.SetLoading(true);
            IAPManager.Instance.BuyProductID(freeAdsIapID);
        }
    }

    protected void OnIAPPurchaseAttempted(string productId)
    {
        collectButton.interactable = false;
    }

    /// <summary>
    /// If the product matches freeAdsIapID and has no receipt, the method returns early, before the
    /// analytics log, the loading reset and CloseSelf. Any other product ID skips straight to
    /// CloseSelf.
    /// </summary>
    protected void OnIAPPurchaseSucceeded(Product product)
    {
        IAPManager.OnPurchaseAttempted -= OnIAPPurchaseAttempted;
        IAPManager.OnIAPPurchaseSucceeded -= OnIAPPurchaseSucceeded;
        IAPManager.OnIAPPurchaseFailed -= OnIAPPurchaseFailed;

        if (product.definition.id == freeAdsIapID)
        {
            AdsManager.Instance.SetNoAdsPurchased(false);
            if (!product.hasReceipt)
            {
                Debug.LogWarning("[OtherStoreItem]::Product processed but had no receipt. Unable to validate purchase with GameAnalytics.");
                return;
            }

            // The cast truncates the price, so 2.99 is logged as 2.
            AnalyticsManager.Instance.LogIAPPurchase(product.metadata.isoCurrencyCode, (int)product.metadata.localizedPrice, "Other", freeAdsIapID, "StoreModal", product.receipt);

            loadingButton.SetLoading(false);
        }

        CloseSelf();
    }

    /// <summary>
    /// This turns the StoreModal canvas back on after CR_StubLoadingTime turned it off, and clears
    /// the loading state.
    /// </summary>
    protected void OnIAPPurchaseFailed(Product product)
    {
        IAPManager.OnPurchaseAttempted -= OnIAPPurchaseAttempted;
        IAPManager.OnIAPPurchaseSucceeded -= OnIAPPurchaseSucceeded;
        IAPManager.OnIAPPurchaseFailed -= OnIAPPurchaseFailed;

        UIManager.Instance.StoreModal.ModalCanvas.interactable = true;
        loadingButton.SetLoading(false);
    }

    /// <summary>
    /// Locks the store canvas and shows loading for two seconds before the purchase request is
    /// sent.
    /// </summary>
    IEnumerator CR_StubLoadingTime()
    {
        loadingButton.SetLoading(true);
        UIManager.Instance.StoreModal.ModalCanvas.interactable = false;

        yield return new WaitForSeconds(2);

        IAPManager.Instance.BuyProductID(freeAdsIapID);
    }
    #endregion
}
