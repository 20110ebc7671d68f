/*
 * Keeps the daily reward streak and the rewarded-video cooldown, and stores the streak through the
 * SaveableSingleton Load and Save pair. CheckDailyReward compares today's date with the stored
 * claim date to advance or reset the reward index, then opens the daily reward screen on that
 * index. PlayRewardVideo shows a rewarded ad at once or polls briefly for one to become ready. The
 * completion coroutine waits until the ad has closed before it grants coins and restarts the
 * cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

using MivoNor.Utils;

/// <summary>
/// Class to manage the following things:
/// - Daily rewards (save/loaded!)
/// - Timer for rewarded ads
/// </summary>
public class RewardsManager : SaveableSingleton<RewardsManager>
{
    [Header("References")]
    [SerializeField] GameObject coinIconPrefab;

    [Header("Settings")]
    [SerializeField, Tooltip("Wait time for interstitials in minutes")] float rewardedVideoWaitTime = 30;
    [SerializeField] int rewardedVideoCoins = 10;

    private DateTime nextRewardedVideoTime;
    private DateTime lastDailyRewardTime;
    private int lastDailyReward;

    // Checks if 1-2+ days have elapsed since the last daily reward time and updates
    // the page viewed in ui accordingly
    public bool CheckDailyReward(bool overrideCheck = false)
    {
        // Today's date minus the last claim date; after a claim yesterday Days is 1.
        TimeSpan difference = DateTime.Now.Date.Subtract(lastDailyRewardTime);
        // A claim one day later, the first claim of a new save (index -1) after at least a day, or
        // a forced check advances the streak; e.g. index 2 claimed yesterday becomes 3, and -1
        // becomes 0.
        if ((difference.Days >= 1 && difference.Days < 2) || (lastDailyReward == -1 && difference.Days >= 1) || overrideCheck)
        {
            // The index stops at the last reward on the screen, so a long streak keeps landing on
            // the final reward.
            if (lastDailyReward < MonoSingleton<UIManager>.Instance.DailyRewardScreen.DailyRewardCount - 1)
                lastDailyReward++;
            lastDailyRewardTime = DateTime.Now.Date;
            MonoSingleton<UIManager>.Instance.DailyRewardScreen.Load(lastDailyReward);
            return true;
        }
        else if (difference.Days > 1)
        {
            lastDailyReward = 0;
            lastDailyRewardTime = DateTime.Now.Date;
            MonoSingleton<UIManager>.Instance.DailyRewardScreen.Load(lastDailyReward);
            return true;
        }
        return false;
    }

    #region V4VC
    public DateTime NextRewardedVideoTime { get { return nextRewardedVideoTime; } set { nextRewardedVideoTime = value; } }
    /// <summary>
    /// Seconds until the next rewarded video is allowed, negative once that time has passed.
    /// </summary>
    public float CurrentRewardWaitTime { get { return (float)nextRewardedVideoTime.Subtract(DateTime.Now).TotalSeconds; } }

    public void PlayRewardVideo()
    {
        MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.SetLoading(true);

        if (AppAdvisory.Ads.AdsManager.Instance.IsReadyRewardedVideo())
        {
            ShowRewardedVideo();

        }
        else
        {
            StartCoroutine(CR_WaitForAdManager());
        }
    }

    private void ShowRewardedVideo()
    {
        // Completion runs as a coroutine so it can wait for the ad to close before rewarding.
        AppAdvisory.Ads.AdsManager.Instance.ShowRewardedVideo((bool isSuccess) => { StartCoroutine(CR_OnRewardedVideoComplete(isSuccess)); });
    }

    private IEnumerator CR_OnRewardedVideoComplete(bool wasWatchedUntilEnd)
    {
        // A full view waits until the ad manager reports no ad showing, then clears the loading
        // button, starts a wait of rewardedVideoWaitTime minutes and grants rewardedVideoCoins; an
        // incomplete view only clears the loading state.
        if (wasWatchedUntilEnd)
        {
            // Check for ad closed
            yield return new WaitWhile(() => { return AppAdvisory.Ads.AdsManager.Instance.IsShowingAd; });

            // Show congrats modal and give rewards
            MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.SetLoading(false);

            // Update the timer
            nextRewardedVideoTime = DateTime.Now.AddMinutes(rewardedVideoWaitTime);

            SaveableSingleton<GameManager>.Instance.AddCoins(rewardedVideoCoins);

            // Analytics
            MonoSingleton<AnalyticsManager>.Instance.VirtualCurrencyReceive("Coins", rewardedVideoCoins, "Reward", "V4VC Level Select");

            // Show standard modal
            MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitSuccess(rewardedVideoCoins, "You received " + rewardedVideoCoins + " coins!", coinIconPrefab, false);
        }
        else
        {
            // Fail silently and remain the same state
            MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.SetLoading(false);
        }
    }

    IEnumerator CR_EditorWaitForVideo()
    {
        // Wait for editor
        yield return new WaitForSeconds(1);

        // After one second, clears the showing flag so the WaitWhile in CR_OnRewardedVideoComplete
        // ends, then runs the success path.
        AppAdvisory.Ads.AdsManager.Instance.IsShowingAd = false;
        StartCoroutine(CR_OnRewardedVideoComplete(true));
    }

    IEnumerator CR_WaitForAdManager()
    {
        // The button stays non-interactive while polling; it is enabled again only on timeout,
        // otherwise ShowRewardedVideo takes over.
        MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.interactable = false;

        Stopwatch timer = new Stopwatch();
        timer.Start();
        bool shouldTimeout = false;

        // Wait for a short period for the video to become ready, then give up
        while (!AppAdvisory.Ads.AdsManager.Instance.IsReadyRewardedVideo())
        {
            yield return new WaitForSeconds(0.25f);

            // Elapsed.Seconds is the whole-second part, so with checks every 0.25 seconds the loop
            // gives up at about six seconds.
            if (timer.Elapsed.Seconds > 5f)
            {
                shouldTimeout = true;
                break;
            }
        }

        MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.SetLoading(false);

        if (shouldTimeout)
        {
            MonoSingleton<UIManager>.Instance.LevelSelectScreen.V4VCLoadingButton.interactable = true;
        }
        else
        {
            ShowRewardedVideo();
        }
    }
    #endregion

    #region Debug
    public void DEBUG_IncreaseDailyReward()
    {
        CheckDailyReward(true);
    }
    #endregion

    #region Load / Save
    public override void Load(Dictionary<string, string> data)
    {
        // With no saved data a new streak starts dated today at index -1, so no reward is offered
        // until the next day.
        if (data == null)
        {
            lastDailyRewardTime = DateTime.Now.Date;
            lastDailyReward = -1;
            return;
        }

        if (data.ContainsKey("LDRT"))
            lastDailyRewardTime = Convert.ToDateTime(data["LDRT"]);
        else
            lastDailyRewardTime = DateTime.Now.Date.AddDays(-1);

        if (data.ContainsKey("LDR"))
            lastDailyReward = Convert.ToInt32(data["LDR"]);
        else
            lastDailyReward = -1;
    }

    public override Dictionary<string, string> Save()
    {
        return new Dictionary<string, string>()
        {
            { "LDRT", lastDailyRewardTime.ToString() },
            { "LDR", lastDailyReward.ToString() }
        };
    }
    #endregion
}
