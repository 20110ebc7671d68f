/*
 * Store modal with three tabs (power-ups, coins and other), each backed by its own ScrollRect.
 * Init is the entry point: it pauses play by clearing GameManager.IsInGame, refreshes the power-up
 * counts and coins, applies the banner inset, selects a tab and opens the modal.
 * ReturnToPreviousScreen undoes the pause only when the in-game screen is current.
 */
using MivoNor.UI;
using MivoNor.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreModal : UIModal
{
    [Header("References")]
    [SerializeField] private CanvasGroup modalCanvas;
    [SerializeField] private LoadingButton restorePurchaseButton;


    [Header("Tabs")]
    [SerializeField] private Image powerUpsTab;
    [SerializeField] private Image coinsTab;
    [SerializeField] private Image otherTab;
    [SerializeField] private Transform divider;

    [Space]
    [SerializeField] private Sprite selectedTab;
    [SerializeField] private Sprite unselectedTab;

    [Header("Stores")]
    [SerializeField] private ScrollRect powerUpsScroll;
    [SerializeField] private ScrollRect coinsScroll;
    [SerializeField] private ScrollRect otherScroll;

    [Header("Power Ups")]
    [SerializeField] private TextMeshProUGUI coinText;

    [Space]
    [SerializeField] private PowerUpButton hintButton;
    [SerializeField] private PowerUpButton shuffleButton;
    [SerializeField] private PowerUpButton swapButton;

    /// <summary>
    /// Set by SetBannerHeight but applied only by UpdateRectForBanner inside Init, so a new height
    /// takes effect on the next Init.
    /// </summary>
    private float currentBannerHeight;
    private RectTransform m_RectTransform;

    public CanvasGroup ModalCanvas
    {
        get
        {
            return modalCanvas; 
        }
    }

    /// <summary>
    /// Every tab scrolls back to the top (1 is the top), so a later opening starts there.
    /// </summary>
    protected void OnDisable()
    {
        powerUpsScroll.verticalNormalizedPosition = 1f;
        coinsScroll.verticalNormalizedPosition = 1f; 
        otherScroll.verticalNormalizedPosition = 1f;
    }

    public void Init(bool openPowerups = true)
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        ReloadCounters();
        UpdateRectForBanner();

        if ( openPowerups )
        {
            OpenPowerUps();
        }
        else
        {
            OpenCoins();
        }
        
        OpenSelf(false);
        restorePurchaseButton.gameObject.SetActive(false);
    }

    public void SetBannerHeight(float height)
    {
        currentBannerHeight = height;
    }
    private void UpdateRectForBanner()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // An offsetMax.y of minus the height moves the top edge down by the banner height, so 150
        // leaves a 150-unit gap at the top. offsetMin.y of 0 pins the bottom edge to its anchor.
        m_RectTransform.offsetMax = new Vector2(m_RectTransform.offsetMax.x, -currentBannerHeight);
        m_RectTransform.offsetMin = new Vector2(m_RectTransform.offsetMin.x, 0);
    }

    public void ReloadCounters()
    {
        hintButton.UpdateCount(SaveableSingleton<GameManager>.Instance.PowerUpManager.HintCount);
        shuffleButton.UpdateCount(SaveableSingleton<GameManager>.Instance.PowerUpManager.ShuffleCount);
        swapButton.UpdateCount(SaveableSingleton<GameManager>.Instance.PowerUpManager.SwapCount);

        // "N0" gives a whole number with group separators in the current culture, so 12500 becomes
        // "12,500" under a culture that groups with commas.
        coinText.text = SaveableSingleton<GameManager>.Instance.Coins.ToString("N0");
    }

    /// <summary>
    /// Among siblings, later ones draw on top in Unity UI. Each SetAsFirstSibling moves its object
    /// to index 0, which leaves the order other tab, coins tab, divider, and the power-ups tab
    /// last. The divider then covers the unselected tabs and the selected tab covers the divider.
    /// OpenCoins and OpenOther do the same with their own tab last.
    /// </summary>
    public void OpenPowerUps()
    {
        divider.SetAsFirstSibling();
        coinsTab.transform.SetAsFirstSibling();
        otherTab.transform.SetAsFirstSibling();
        powerUpsTab.transform.SetAsLastSibling();

        coinsTab.sprite = unselectedTab;
        otherTab.sprite = unselectedTab;
        powerUpsTab.sprite = selectedTab;

        powerUpsScroll.gameObject.SetActive(true);
        coinsScroll.gameObject.SetActive(false);
        otherScroll.gameObject.SetActive(false);
        powerUpsScroll.verticalNormalizedPosition = 1f;
    }
    public void OpenCoins()
    {
        divider.SetAsFirstSibling();
        powerUpsTab.transform.SetAsFirstSibling();
        otherTab.transform.SetAsFirstSibling();
        coinsTab.transform.SetAsLastSibling();

        powerUpsTab.sprite = unselectedTab;
        otherTab.sprite = unselectedTab;
        coinsTab.sprite = selectedTab;

        powerUpsScroll.gameObject.SetActive(false);
        coinsScroll.gameObject.SetActive(true);
        otherScroll.gameObject.SetActive(false);
        coinsScroll.verticalNormalizedPosition = 1f;
    }
    public void OpenOther()
    {
        divider.SetAsFirstSibling();
        coinsTab.transform.SetAsFirstSibling();
        powerUpsTab.transform.SetAsFirstSibling();
        otherTab.transform.SetAsLastSibling();

        coinsTab.sprite = unselectedTab;
        powerUpsTab.sprite = unselectedTab;
        otherTab.sprite = selectedTab;

        powerUpsScroll.gameObject.SetActive(false);
        coinsScroll.gameObject.SetActive(false);
        otherScroll.gameObject.SetActive(true);
        otherScroll.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// IsInGame is restored and PowerUpManager.ResumeInGame is called only when the current screen
    /// is the in-game screen. Anywhere else the modal just closes, and IsInGame stays false as Init
    /// left it.
    /// </summary>
    public void ReturnToPreviousScreen()
    {
        if(MonoSingleton<UIManager>.Instance.ScreenManager.CurrentScreen 
           == 
           MonoSingleton<UIManager>.Instance.InGameScreen)
        {
            SaveableSingleton<GameManager>.Instance.IsInGame = true;
            SaveableSingleton<GameManager>.Instance.PowerUpManager.ResumeInGame();
            CloseSelf();
        }
        else
        {
            CloseSelf();
        }
    }

    /// <summary>
    /// The canvas is locked and the button shows loading until IAPManager calls back. The callback
    /// undoes both whatever the success flag says.
    /// </summary>
    public void RestorePurchases()
    {
        MonoSingleton<UIManager>.Instance.StoreModal.ModalCanvas.interactable = false;
        restorePurchaseButton.SetLoading(true);

        MonoSingleton<IAPManager>.Instance.RestorePurchases(delegate(bool success)
        {
            MonoSingleton<UIManager>.Instance.StoreModal.ModalCanvas.interactable = true;
            restorePurchaseButton.SetLoading(false);
        });
    }
}
