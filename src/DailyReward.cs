/*
 * Grants one day's reward. ClaimReward shows the purchase success modal with the configured
 * amounts, then credits coins and the three power-up kinds through the game manager. The tomorrow
 * banner can be toggled, and its transform and the mascot target position are exposed to callers.
 */
using UnityEngine;
using MivoNor.Utils;

public class DailyReward : MonoBehaviour
{
    #region Inspector
    [Header("References")]
    [SerializeField] GameObject tomorrowBanner;
    [SerializeField] RectTransform owlbertTargetTransform;

    [Header("Settings")]
    [SerializeField] GameObject iconPrefab;
    [SerializeField] int coins;
    [SerializeField] int swaps;
    [SerializeField] int shuffles;
    [SerializeField] int hints;
    #endregion

    #region Members
    #endregion

    #region Accessors
    public Transform ObjectTransform { get { return tomorrowBanner.transform; } }
    public Vector3 OwlbertTarget { get { return owlbertTargetTransform.position; } }
    #endregion

    /// <summary>
    /// currentDay is not read here; the amounts come from the inspector fields.
    /// </summary>
    public void ClaimReward(int currentDay)
    {
        // display modal
        MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitDailyReward(coins, hints, shuffles, swaps, iconPrefab);

        // add coins to player's balance
        if (coins > 0)
        {
            // Coins are credited only when positive, while the power-up calls below are made for
            // every count, zero included.
            SaveableSingleton<GameManager>.Instance.AddCoins(coins);
        }

        // add powerUps to player's balance
        SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Swap, swaps);
        SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Shuffle, shuffles);
        SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Hint, hints);
    }

    public void SetTomorrowBanner(bool active)
    {
        tomorrowBanner.SetActive(active);
    }
}
