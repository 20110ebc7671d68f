/*
 * Gives a player who has run out of moves or time two choices: watch a rewarded video, or pay
 * coins for more turns (or seconds in time-trial mode). The ad callback only sets flags, and
 * Update turns them into the reward or an error message on the next frame. When no video is ready,
 * a coroutine checks for one with a timeout while the coin button is locked. Paying without enough
 * coins opens the store, and the coin button is checked again when the store closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using AppAdvisory.Ads;
using MivoNor.Audio;
using MivoNor.UI;
using MivoNor.Utils;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OutOfMovesModal : UIModal
{
    [Header("References")]
    [SerializeField] private LoadingButton watchVideoButton = null;
    [SerializeField] private Button payCoinsButton = null;
    [SerializeField] private TextMeshProUGUI payCoinsLabel = null;
    [SerializeField] private CharacterOccurance characterOccurance = null;
    [SerializeField] private TextMeshProUGUI subtitleText = null;
    [SerializeField] private TextMeshProUGUI errorText = null;

    [Header("Sounds")]
    [SerializeField] private SoundHelper confirmButtonSound = null;

    #region Fields
    /// <summary>
    /// Set by the ad callback and handled in Update, which clears each flag after handling it so
    /// that a result is acted on only once.
    /// </summary>
    private bool isRewardedVideoSuccess = false;
    private bool isRewardedVideoFailed = false;
    #endregion

    #region Settings
    [Header("Settings")]
    [SerializeField, TextArea(1, 2)] private string subtitle = "Watch a video or pay {0} coins for {1} more moves?";
    [SerializeField] private string videoNotCompleteMessage = "Oops! You didn't finish watching that video.";
    [SerializeField] private string timeoutMessage = "Oh no! Loading doesn't usually take that long...";
    [SerializeField] private int turnsReward = 3;
    /// <summary>
    /// Seconds granted in time-trial mode instead of turns; GetRewardAmount makes the choice.
    /// </summary>
    [SerializeField] private int timeReward = 30;
    [SerializeField] private int coinCost = 10;
    #endregion

    #region Monobeheviour Callbacks
    protected override void OnEnable()
    {
        base.OnEnable();

        this.errorText.gameObject.SetActive(false);
        this.watchVideoButton.SetLoading(false);
        // Checked again on every enable, since the coin count may change between showings.
        this.payCoinsButton.interactable = SaveableSingleton<GameManager>.Instance.Coins >= this.coinCost;
    }

    protected void Start()
    {
        // {0} is filled with the coin cost and {1} with the turns reward; this is formatted once,
        // in Start.
        this.subtitleText.text = string.Format(this.subtitle, this.coinCost, this.turnsReward);
        this.payCoinsLabel.text = string.Format("Pay {0} {1}", this.coinCost, "<sprite name=\"Icon - Coin\">");
    }

    protected void Update()
    {
        if (isRewardedVideoSuccess)
        {
            OnRewardedVideoSuccess();
            isRewardedVideoSuccess = false;
        }

        if (isRewardedVideoFailed)
        {
            OnRewardedVideoFailed();
            isRewardedVideoFailed = false;
        }
    }
    #endregion

    [Button]
    public void Show()
    {
        OpenSelf(true);
        StartCoroutine(CR_OwlbertEnter());
    }

    public void Hide()
    {
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", false);

        CloseSelf();
    }

    public void ExitGame()
    {
        // Ends the game through the Referee as a fail.
        SaveableSingleton<GameManager>.Instance.Game.Referee.EndGame(false, 0f);
    }

    #region Video
    public void WatchVideoForReward()
    {
        // The spinner turns on at once; ShowRewardedVideo or the wait coroutine turns it off.
        this.watchVideoButton.SetLoading(true);

        if (SaveableSingleton<AdsManager>.Instance.IsReadyRewardedVideo())
        {
            // Show ad
            ShowRewardedVideo();
        }
        else
        {
            // Wait for ad to become ready with timeout
            StartCoroutine(CR_WaitForAdManager());
        }
    }

    private void ShowRewardedVideo()
    {
        errorText.gameObject.SetActive(false);

        SaveableSingleton<AdsManager>.Instance.ShowRewardedVideo((isSuccess) =>
        {
            // Called when the ad finishes playing.
            if (isSuccess)
            {
                isRewardedVideoSuccess = true;
            }
            else
            {
                isRewardedVideoFailed = true;
            }
        });

        // The spinner goes off right after the request, without waiting for the callback.
        this.watchVideoButton.SetLoading(false);
    }

    /// <summary>
    /// Grants the reward for the current mode, moves the character back and logs the analytics
    /// event, the same as the coin path does.
    /// </summary>
    private void OnRewardedVideoSuccess()
    {
        MonoSingleton<UIManager>.Instance.InGameScreen.MoveOwl(false);

        // Grant success
        SaveableSingleton<GameManager>.Instance.Game.Referee.AddReward(GetRewardAmount(), false);

        // Analytics
        MonoSingleton<AnalyticsManager>.Instance.LogDesignEvent("Out Of Moves:Rewarded Video", SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber);
    }

    private void OnRewardedVideoFailed()
    {
        this.errorText.text = this.videoNotCompleteMessage;
        this.errorText.gameObject.SetActive(true);
        UnityEngine.Debug.LogWarning("[OutOfMovesModal]::Didn't complete rewarded video.");
    }

    /// <summary>
    /// TimeTrial returns timeReward (30 by default); every other mode returns turnsReward (3 by
    /// default).
    /// </summary>
    private int GetRewardAmount()
    {
        if (SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.TimeTrial)
        {
            return this.timeReward;
        }
        else
        {
            return this.turnsReward;
        }
    }

    /// <summary>
    /// Coroutine that waits until the ad manager returns ready for video ad
    /// </summary>
    /// <returns></returns>
    private IEnumerator CR_WaitForAdManager()
    {
        payCoinsButton.interactable = false; // Prevents submission while waiting for timeout

        // Create a stopwatch to watch for timeout
        Stopwatch timer = new Stopwatch();
        timer.Start();

        // Check for ad ready every quarter second
        bool shouldTimeout = false;
        while (!SaveableSingleton<AdsManager>.Instance.IsReadyRewardedVideo())
        {
            yield return new WaitForSeconds(0.25f);

            // Elapsed.Seconds is the whole-seconds part of the time and is checked after each 0.25
            // s wait, so the loop gives up after about six seconds without a ready video.
            if (timer.Elapsed.Seconds > 5)
            {
                // Exit out of the loop before the ad is ready
                shouldTimeout = true;
                break;
            }
        }

        // Reached on both timeout and success, so the spinner stops before either the video or the
        // error appears.
        watchVideoButton.SetLoading(false);

        // Check if failed by timeout
        if (shouldTimeout)
        {
            payCoinsButton.interactable = true; // Allow user to submit again

            // Let the user know
            errorText.text = timeoutMessage;
            errorText.gameObject.SetActive(true);
        }
        else
        {
            ShowRewardedVideo();
        }
    }
    #endregion

    public void BuyRewardWithCoins()
    {
        // Check that user has enough coins
        if (SaveableSingleton<GameManager>.Instance.Coins >= coinCost)
        {
            // Coins are deducted before the reward is granted; the check above keeps the balance
            // at zero or more here.
            SaveableSingleton<GameManager>.Instance.AddCoins(-coinCost);
            SaveableSingleton<GameManager>.Instance.Game.Referee.AddReward(GetRewardAmount(), false);
            this.confirmButtonSound.Play();

            MonoSingleton<UIManager>.Instance.InGameScreen.MoveOwl(false);

            // Analytics
            MonoSingleton<AnalyticsManager>.Instance.LogDesignEvent("Out Of Moves:Coins", SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.StoreModal.Init(false);
            // Subscribed so the coin button is checked again once the store closes; the handler
            // unsubscribes only when the closing modal is the store.
            ScreenManager.OnModalClosing += ScreenManager_OnModalClosing;
        }
    }

    private void ScreenManager_OnModalClosing(UIModal currentModal)
    {
        if (currentModal == MonoSingleton<UIManager>.Instance.StoreModal)
        {
            this.payCoinsButton.interactable = SaveableSingleton<GameManager>.Instance.Coins >= coinCost;
            ScreenManager.OnModalClosing -= ScreenManager_OnModalClosing;
        }
    }

    /// <summary>
    /// Waits for a character, triggers the fly-in, then waits until the animator enters the fly-in
    /// state and again until it leaves it. Only then does it set the dejected bool, which Hide
    /// clears.
    /// </summary>
    private IEnumerator CR_OwlbertEnter()
    {
        yield return new WaitUntil(() =>
        {
            return characterOccurance.CurrentCharacter != null;
        });

        this.characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");

        yield return new WaitUntil(() =>
        {
            return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide");
        });

        yield return new WaitWhile(() =>
        {
            return characterOccurance.CurrentCharacter.Animator.GetCurrentAnimatorStateInfo(0).IsName("OwlbertFlyInFromSide");
        });

        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsDejected", true);
    }
}
