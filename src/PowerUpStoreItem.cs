/*
 * Sells a pack of power-ups for coins. Start looks up the pack's listing, parses amount and price,
 * and fills the labels. OnEnable and the static purchase event keep the button enabled only while
 * coins cover the price. A purchase deducts coins, grants the pack, logs analytics, refreshes
 * counters and shows a success modal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpStoreItem : StoreItem
{
    [Header("PowerUp Settings")]
    [SerializeField]
    private PowerUpType type;
    [SerializeField]
    private PowerUpPackSize size;

    private int amount;

    private bool isInitialised = false;

    protected void Start()
    {
        string key = $"{type.ToString()}{size.ToString()}";
        string plist = GameManager.Instance.PowerUpManager.PowerUpStoreListings[key];
        // The listing must read "amount,cost", so "3,150" gives 3 power-ups at 150 coins.
        string[] dataStrings = plist.Split(',');

        amount = Convert.ToInt32(dataStrings[0]);
        cost = Convert.ToInt32(dataStrings[1]);

        buttonText.text = $"<sprite name=\"Icon - Coin\"> {cost:n0}";

        string title = $"{amount} {type.ToString()}";
        // Any amount other than 1, including 0, gets a plural s.
        if (amount != 1)
        {
            title += "s";
        }
        titleText.text = title;

        UpdateButtonState();

        isInitialised = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // This is skipped before Start has run, because cost is still 0 until then.
        if (isInitialised)
        {
            UpdateButtonState();
        }
        // Each enable adds one handler, which OnDisable removes, so other purchases re-check
        // affordability.
        PowerUpManager.OnPowerUpPurchased += OnPowerUpPurchased;
    }

    protected void OnDisable()
    {
        PowerUpManager.OnPowerUpPurchased -= OnPowerUpPurchased;
    }

    public override void InitiatePurchase()
    {
        base.InitiatePurchase();

        // Finalizes only when affordable; otherwise nothing beyond the base call happens.
        if (cost <= GameManager.Instance.Coins)
        {
            FinalizePurchase();
        }
    }

    public override void FinalizePurchase()
    {
        //Action
        GameManager.Instance.AddCoins(-(int)cost);
        GameManager.Instance.PowerUpManager.BuyPowerUp(type, amount);

        //Analytic
        string powerUpType = string.Empty;
        switch (type)
        {
            case PowerUpType.Hint:
                powerUpType = "Hint";
                break;
            case PowerUpType.Swap:
                powerUpType = "Swap";
                break;
            case PowerUpType.Shuffle:
                powerUpType = "Shuffle";
                break;
        }
        // The label combines amount and type, for example "3-pack-Hint".
        AnalyticsManager.Instance.VirtualCurrencySpend("Coins", cost, powerUpType, $"{amount}-pack-{powerUpType}");
        UIManager.Instance.StoreModal.ReloadCounters();

        //Modal
        UIManager.Instance.PurchaseSuccessModal.InitSuccess(amount, $"You received {titleText.text}!", iconImagePrefab, false, type);
    }

    protected override bool CanPurchase()
    {
        if (GameManager.Instance == null)
        {
            return false;
        }

        return cost <= GameManager.Instance.Coins;
    }

    protected void UpdateButtonState()
    {
        purchaseButton.interactable = CanPurchase();
    }

    private void OnPowerUpPurchased(PowerUpType type, int amount)
    {
        UpdateButtonState();
    }
}
