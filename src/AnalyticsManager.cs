/*
 * Turns each game event, from level progress to design events, currency flow and in-app purchases,
 * into a single Debug.Log line under one prefix; nothing is sent anywhere else and no state is
 * kept, so the methods may be called in any order.
 */
using UnityEngine;

/// <summary>
/// Reports the game's analytics events; with no analytics service each event is one log line.
/// </summary>
public class AnalyticsManager : MivoNor.Utils.MonoSingleton<AnalyticsManager>
{
    /// <summary>
    /// Shared prefix on every line, so all analytics output can be filtered out of the console.
    /// </summary>
    private const string TAG = "[AnalyticsManager]::";

    #region Levels
    public void LogLevelStart(int level)
    {
        Debug.Log(TAG + "Level start: level " + level);
    }

    public void LogUniqueLevelComplete(int level)
    {
        Debug.Log(TAG + "Unique level complete: level " + level);
    }

    public void LogLevelQuit(int level)
    {
        Debug.Log(TAG + "Level quit: level " + level);
    }

    public void LogLevelComplete(int level, int score, bool won)
    {
        // won picks the word: level 3, score 120, won false logs "Level fail: level 3, score 120".
        Debug.Log(TAG + "Level " + (won ? "complete" : "fail") + ": level " + level + ", score " + score);
    }

    public void LogLevelCompleteStats(int level, float movesLeft, int stars)
    {
        Debug.Log(TAG + "Level complete stats: level " + level + ", moves left " + movesLeft + ", stars " + stars);
    }

    public void LogLevelFailStats(int level, float progress)
    {
        Debug.Log(TAG + "Level fail stats: level " + level + ", progress " + progress);
    }
    #endregion

    #region Design events
    public void LogDesignEvent(string eventName)
    {
        Debug.Log(TAG + "Design event: " + eventName);
    }

    public void LogDesignEvent(string eventName, int value)
    {
        Debug.Log(TAG + "Design event: " + eventName + " = " + value);
    }
    #endregion

    #region Currency and purchases
    public void VirtualCurrencyReceive(string currency, int amount, string type, string id)
    {
        Debug.Log(TAG + "Currency received: " + amount + " " + currency + " (" + type + ", " + id + ")");
    }

    public void VirtualCurrencySpend(string currency, float amount, string type, string id)
    {
        Debug.Log(TAG + "Currency spent: " + amount + " " + currency + " (" + type + ", " + id + ")");
    }

    public void LogIAPPurchase(string currency, int price, string type, string id, string cart, string receipt)
    {
        // Only the receipt's length goes into the log, or "none" when it is null or empty; a
        // 512-character receipt shows as "receipt 512 chars".
        Debug.Log(TAG + "IAP purchase: " + id + " for " + price + " " + currency + " (" + type + ", cart " + cart + ", receipt " + (string.IsNullOrEmpty(receipt) ? "none" : receipt.Length + " chars") + ")");
    }
    #endregion
}
