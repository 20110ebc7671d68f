/*
 * Sells a costume for in-game coins instead of real money. Start fills the icon and name from the
 * CostumeData and sets the button state, and OnEnable refreshes that state on later activations.
 * If the balance is enough, InitiatePurchase calls FinalizePurchase, which deducts the cost,
 * closes the store, logs the spend and unlocks the costume.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MivoNor.Audio;
using MivoNor.Utils;

public class CostumeStoreItem : StoreItem
{
    // ---------- Fields ----------

    private bool isInitialised;

    // ---------- Serialized Fields ----------

    [Header("Costume Settings")]
    [SerializeField] private CostumeData costume = null;

    // ---------- Mono Methods ----------

    protected override void OnEnable()
    {
        // A cost of 0 in the inspector means the costume's own store cost is used.
        if (cost == 0)
        {
            cost = costume.StoreCost;
        }

        // isInitialised stays false until Start has run, so the first OnEnable skips this refresh
        // and leaves it to Start.
        if (isInitialised)
        {
            UpdateButtonState();
        }
        base.OnEnable();
    }

    protected void Start()
    {
        iconImage.sprite = costume.GetListItemSprite();
        titleText.text = costume.CostumeName;

        UpdateButtonState();
        isInitialised = true;
    }

    // ---------- StoreItem Methods ----------

    public override void InitiatePurchase()
    {
        base.InitiatePurchase();
        // When coins fall short, nothing more happens here; UpdateButtonState keeps the button
        // disabled in that case through CanPurchase.
        if (cost <= GameManager.Instance.Coins)
        {
            FinalizePurchase();
        }
    }

    public override void FinalizePurchase()
    {
        // Negating the cost deducts it: a cost of 500 adds -500.
        GameManager.Instance.AddCoins(-(int)cost);

        UIManager.Instance.StoreModal.CloseSelf();
        AnalyticsManager.Instance.VirtualCurrencySpend("Coins", cost, "Costume", costume.CostumeName);

        CharacterManager.Instance.UnlockCostume(costume, true);

        UpdateButtonState();
    }

    // ---------- Protected Methods ----------

    protected override bool CanPurchase()
    {
        // Without a game manager the button stays disabled.
        if (GameManager.Instance == null)
        {
            return false;
        }
        return cost <= GameManager.Instance.Coins && !CharacterManager.Instance.UnlockedCostumeItems.Contains(costume);
    }

    protected void UpdateButtonState()
    {
        if (CharacterManager.Instance.UnlockedCostumeItems.Contains(costume))
        {
            purchaseButton.interactable = false;
            buttonText.text = "Purchased";
        }
        else
        {
            purchaseButton.interactable = CanPurchase();
            buttonText.text = $"<sprite name=\"Icon - Coin\"> {cost:n0}";
        }
    }

    private void OnCostumePurchased(PowerUpType type, int amount)
    {
        UpdateButtonState();
    }
}
