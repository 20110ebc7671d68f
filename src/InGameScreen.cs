/*
 * Drives the in-level HUD of a word game: the move or timer counter, the score and star progress
 * bar, the letter tray, the bonus overlays, the character's flights and the tutorial sequences.
 * Init resets all per-level state, lays out the widgets for the level's mode, may show a banner
 * ad, then starts one intro coroutine, either a tutorial or the pregame objectives. During play,
 * callers push moves, timer, target, tray and score updates, and each is animated by a coroutine
 * whose handle is kept so a newer update can stop the older one. Many steps pause and resume play
 * through GameManager.IsInGame and GridManager.IsInteractable, so every path that clears them must
 * set them again. The tutorial coroutines advance by polling TutorialManager's step values and its
 * CurrentModal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppAdvisory.Ads;
using MivoNor.Utils;
using MivoNor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;
using MivoNor.Audio;

public class InGameScreen : UIScreen
{
    /// <summary>
    /// Hashed once so the animator lookup in Init, UpdateMovesRemaining and UpdateTimer does not
    /// hash the parameter name on every update.
    /// </summary>
    private static readonly int ANIM_URGENT_PARAM = Animator.StringToHash("BoolIsUrgent");

    /// <summary>
    /// Multiplies Time.deltaTime in the move and word-score pulse loops, so at 10 each half of a
    /// pulse lasts about 0.1 s.
    /// </summary>
    [SerializeField] private float movePulseLerpSpeed = 10f;
    [SerializeField] private float movePulseScale = 1.5f;
    /// <summary>
    /// Used only for timed counts in CR_IncreaseMovesRemaining; at 50 each half pulse lasts about
    /// 0.02 s, close to one frame at 60 fps.
    /// </summary>
    [SerializeField] private float timePulseLerpSpeed = 50f;
    [SerializeField] private float timePulseScale = 1.1f;
    [SerializeField] private float pregameModalEntryDelay = 0.25f;
    /// <summary>
    /// Start picks one of these two anchored positions for the power-ups panel, according to
    /// UIManager.IsIPadPro.
    /// </summary>
    [SerializeField] private Vector2 powerUpsDefaultPos = new Vector2(0f, 5f);
    [SerializeField] private Vector2 powerUpsIPadPos = new Vector2(0f, 35f);

    [Header("Settings")]
    [SerializeField] private AnimationCurve scoreProgressCurve;
    /// <summary>
    /// Sets the pace of the score, progress bar and word fade loops; it must be above zero or those
    /// loops never reach their end.
    /// </summary>
    [SerializeField] private float progressLerpSpeed;
    /// <summary>
    /// Read forward for the rise of a pulse and backward for its fall, so a curve running 0 to 1
    /// gives a symmetric swell and shrink.
    /// </summary>
    [SerializeField] private AnimationCurve scorePulseCurve;
    [SerializeField] private Color wordScoreColour;
    [SerializeField] private Color validWordScoreColour;

    [Header("References")]
    [SerializeField] private Button exitButton;
    /// <summary>
    /// Tint applied to the exit button image whenever ToggleExitButtonInteractivity disables it;
    /// white restores it.
    /// </summary>
    [SerializeField] private Color disabledExitColor;
    [SerializeField] private TextMeshProUGUI levelNumText;
    /// <summary>
    /// Shows a plain move count in most modes and an m:ss clock in TimeTrial.
    /// </summary>
    [SerializeField] private TextMeshProUGUI actionsOrTimerText;
    [SerializeField] private Animator actionsAnimator;
    [SerializeField] private GameObject dictionaryButton;
    [SerializeField] private GameObject topicWordsButton;
    [SerializeField] private Animator multiplierAnimator;
    [SerializeField] private GameObject powerupsContainer;
    [SerializeField] private RectTransform powerUpsRectTransform;

    [Header("Sounds")]
    [SerializeField] private MovesRemainingSoundHelper movesRemainingSoundHelper;

    [Header("Bonus Score")]
    [SerializeField] private GameObject bonusScoreFireworkPrefab;
    /// <summary>
    /// Its bounds give the random landing area for bonus fireworks, and its transform becomes their
    /// parent.
    /// </summary>
    [SerializeField] private BoxCollider2D bonusSpawnZone;
    /// <summary>
    /// Evaluated on the fraction of the bonus already paid out to give the pause before the next
    /// firework.
    /// </summary>
    [SerializeField] private AnimationCurve bonusScoreSpeedCurve;

    [Header("Ad Settings")]
    [SerializeField] private RectTransform moveableContent;

    [Header("Scoring")]
    [SerializeField] private TextMeshProUGUI currentScoreText;
    [SerializeField] private TextMeshProUGUI multiplierText;
    [SerializeField] private TextMeshProUGUI goalOrHighScoreTitle;
    [SerializeField] private TextMeshProUGUI goalOrHighScoreText;
    [SerializeField] private Slider progressBar;
    /// <summary>
    /// Indexed in step with Level.StarTargets; index 2 of StarTargets is read as the full-bar
    /// score, so a level needs at least three targets and no fewer targets than stars.
    /// </summary>
    [SerializeField] private List<ProgressBarStar> stars;

    [Header("Word Overlay")]
    [SerializeField] private Animator wordOverlayAnimator;
    [SerializeField] private TextMeshProUGUI wordOverlayText;

    [Header("Letter Tray")]
    [SerializeField] private TextMeshProUGUI currentWordText;
    [SerializeField] private TextMeshProUGUI currentWordScoreText;

    [Header("Character")]
    [SerializeField] private CharacterOccurance characterOccurance;
    [SerializeField] private GameObject characterPowerButtonContainer;
    [SerializeField] private Button characterPowerButton;

    /// <summary>
    /// Shapes both passes of CR_HoodiniFly, mapping elapsed fraction to position between start and
    /// end.
    /// </summary>
    [SerializeField] private AnimationCurve hoodiniFlyCurve;
    [Header("Hoodini Power")]
    [SerializeField] private float hoodiniSpeed = 3f;
    [SerializeField] private Transform sideHoodiniStart;
    [SerializeField] private Transform bottomHoodiniStart;
    [SerializeField] private Transform sideHoodiniEndPos;
    [SerializeField] private Transform bottomHoodiniEndPos;
    [SerializeField] private GameObject sideHoodini;
    [SerializeField] private GameObject bottomHoodini;

    [Header("Sounds")]
    [SerializeField] private SoundHelper hoodiniPowerSound;
    [SerializeField] private SoundHelper spectrePowerSound;

    [Header("Topic Word")]
    [SerializeField] private Transform topicWordTray;
    [SerializeField] private GameObject topicWordHintContainer;
    [SerializeField] private TextMeshProUGUI topicWordHintText;

    public Transform TopicWordTray { get { return topicWordTray; } }
    public Transform ActionsOrTimerText { get { return actionsOrTimerText.transform; } }
    public CanvasGroup CanvasGroup { get { return canvasGroup; } }
    /// <summary>
    /// Returns null until CharacterOccurance has a current character.
    /// </summary>
    public Animator CurrentCharacterAnimator { get { return characterOccurance.CurrentCharacter == null ? null : characterOccurance.CurrentCharacter.Animator; } }
    /// <summary>
    /// UseCharacterPower sets this and Init clears it; nothing else in this class resets it.
    /// </summary>
    public bool IsUsingPower { get { return isUsingPower; } set { isUsingPower = value; } }
    /// <summary>
    /// True while one of the scripted tutorials runs; CR_IncreaseMovesRemaining reads it so it does
    /// not re-enable the grid in the middle of a tutorial.
    /// </summary>
    public bool IsTutorial { get { return isTutorial; } }

    private float totalTime;
    private int minutes;
    private int seconds;
    /// <summary>
    /// Score currently shown; each count-up starts from here, so a count-up stopped midway hands
    /// its floor value to the next one.
    /// </summary>
    private int currentScore;
    /// <summary>
    /// Final score of the latest count-up, set at once, so firework callbacks add to the true total
    /// and not to a value still being animated.
    /// </summary>
    private int currentScoreForBonus;
    /// <summary>
    /// Index of the next star to fill; AchieveNextStar fills stars in list order from here.
    /// </summary>
    private int currentStars;
    /// <summary>
    /// Last word reported valid, shown again dimmed when the tray is cleared.
    /// </summary>
    private string lastValidWord;
    private Coroutine updateCurrentScoreCR;
    private Coroutine updateTotalScoreCR;
    private Coroutine updateProgressCR;
    private Coroutine disableWordOverlayCR;
    private Coroutine enableTopicWordHintCR;
    /// <summary>
    /// Blocks a second brilliant or eggcellent overlay while one is visible; CR_DisableWordOverlay
    /// clears it when the overlay's animation ends.
    /// </summary>
    private bool bonusOverlayShowing;
    private bool isUsingPower;
    private bool isTutorial;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Target progress clamped to the level Target; the character-power and active-power tutorials
    /// poll it to decide when to continue.
    /// </summary>
    private int goalProgress;

    private void Start()
    {
        // CanvasGroup is fetched here, so the CanvasGroup property returns null until Start has
        // run.
        canvasGroup = GetComponent<CanvasGroup>();
        powerUpsRectTransform.anchoredPosition = UIManager.IsIPadPro() ? powerUpsIPadPos : powerUpsDefaultPos;
    }

    protected void OnDisable()
    {
        // Hides the topic word hint and stops its pending coroutine, so no stale hint appears when
        // the screen is enabled again.
        DisableTopicWordHint();
    }

    public void Init(Level level)
    {
        // For level 12 the header reads "~ 12 ~".
        levelNumText.text = string.Format("~ {0} ~", level.LevelNumber.ToString());

        isTutorial = false;

        // Hides the character power button and leaves it non-interactable until gameplay code
        // enables it.
        MonoSingleton<UIManager>.Instance.InGameScreen.SetCharacterPowerButtonState(false);
        ToggleExitButtonInteractivity(true);

        goalProgress = 0;

        // Every counter, flag and remembered word is reset so nothing carries over from the
        // previous level.
        currentScore = currentScoreForBonus = 0;
        currentStars = 0;
        bonusOverlayShowing = false;
        lastValidWord = string.Empty;
        isUsingPower = false;

        // A score of 0 takes the non-animated branch: the bar snaps to its minimum and the text
        // reads 0, with no coroutines started.
        UpdateTotalScoreText(0, level.StarTargets[2]);

        wordOverlayAnimator.gameObject.SetActive(false);
        powerupsContainer.SetActive(true);

        DisableTopicWordHint();

        // All handled modes set the same title, target text and empty bar; they differ only in the
        // counter text and in showing the topic word tray, which only Hangman does. A mode not
        // listed keeps the previous counter text and tray state.
        switch (level.Mode)
        {
            case LevelMode.ScoreAttack:
                actionsOrTimerText.text = level.Moves.ToString();
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(false);
                break;
            case LevelMode.Hangman:
                actionsOrTimerText.text = level.Moves.ToString();
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(true);
                break;
            case LevelMode.TimeTrial:
                float levelTime = level.Time;
                // For a 135 s level: minutes = 2, seconds = 135 - 120 = 15, so the counter reads
                // "2:15".
                minutes = Mathf.FloorToInt(levelTime / 60);
                seconds = Mathf.FloorToInt(levelTime - minutes * 60);
                actionsOrTimerText.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(false);
                break;
            case LevelMode.TileBlast:
                actionsOrTimerText.text = level.Moves.ToString();
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(false);
                break;
            case LevelMode.WordLength:
                actionsOrTimerText.text = level.Moves.ToString();
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(false);
                break;
            case LevelMode.BuddyTiles:
                actionsOrTimerText.text = level.Moves.ToString();
                goalOrHighScoreTitle.text = "Target";
                UpdateTarget(0);

                progressBar.value = progressBar.minValue;

                topicWordTray.gameObject.SetActive(false);
                break;
        }

        // Stars are placed from this level's targets before the screen opens, so they appear in
        // their final positions.
        PlaceProgressStars(level);

        OpenSelf();

        // Clears any urgent pulse left from the previous level's last moves or seconds.
        actionsAnimator.SetBool(ANIM_URGENT_PARAM, false);

        // The banner is shown only when ads are not removed and the level number is at least
        // MinLevelForBanner.
        if (!SaveableSingleton<AdsManager>.Instance.AreAdsRemoved && level.LevelNumber >= SaveableSingleton<AdsManager>.Instance.MinLevelForBanner)
        {
            SaveableSingleton<AdsManager>.Instance.ShowBanner();
        }

        // The topic words button is hidden for levels in the first topic of LevelManager.Topics.
        topicWordsButton.SetActive(level.Topic != SaveableSingleton<LevelManager>.Instance.Topics.FirstOrDefault());

        // With tutorials enabled, the first matching level ID wins, so the order of these checks
        // decides which tutorial runs if two IDs match. Tutorial branches do not show the pregame
        // objectives modal.
        if (!SaveableSingleton<TutorialManager>.Instance.IsTutorialDisabled)
        {
            if (level.LevelNumber == 1)
            {
                StartCoroutine(CR_ShowFirstLevelTutorial());
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ScoreAttackLevelID)
            {
                StartCoroutine(CR_NewGameModeTutorial(SaveableSingleton<TutorialManager>.Instance.ScoreAttackModal, SaveableSingleton<TutorialManager>.Instance.NextScoreAttackStep, SaveableSingleton<TutorialManager>.Instance.RestartScoreAttackSteps));
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.WordLengthLevelID)
            {
                StartCoroutine(CR_WordLengthTutorial());
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.HangmanLevelID)
            {
                StartCoroutine(CR_NewGameModeTutorial(SaveableSingleton<TutorialManager>.Instance.HangmanModal, SaveableSingleton<TutorialManager>.Instance.NextHangmanStep, SaveableSingleton<TutorialManager>.Instance.RestartHangmanSteps));
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.TimeTrailLevelID)
            {
                StartCoroutine(CR_NewGameModeTutorial(SaveableSingleton<TutorialManager>.Instance.TimeTrailModal, SaveableSingleton<TutorialManager>.Instance.NextTimeTrialStep, SaveableSingleton<TutorialManager>.Instance.RestartTimeTrialSteps));
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.BuddyTileLevelID)
            {
                StartCoroutine(CR_NewGameModeTutorial(SaveableSingleton<TutorialManager>.Instance.BuddyTileModal, SaveableSingleton<TutorialManager>.Instance.NextBuddyTileStep, SaveableSingleton<TutorialManager>.Instance.RestartBuddyTileSteps));
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.TopicsWordsLevelID)
            {
                StartCoroutine(CR_TopicWordsTutorial());
            }
            else if(level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelID && SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep != TutorialCharacterPowers.Complete)
            {
                StartCoroutine(CR_CharacterPowerTutorial());
            }
            else if(level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ActivePowerLevelID && SaveableSingleton<TutorialManager>.Instance.ActivePowerStep != TutorialActivePower.Complete)
            {
                StartCoroutine(CR_ActivePowerTutorial());
            }
            else
            {
                StartCoroutine(CR_ShowObjectives(level));
            }
        }
        else
        {
            StartCoroutine(CR_ShowObjectives(level));
        }

        // Started as a coroutine because the character may not exist yet; CR_SetOwlWorried waits
        // for it before setting the animator.
        StartCoroutine(CR_SetOwlWorried(false));
    }

    /// <summary>
    /// Shows the pregame modal and any power-up gift tutorial, then starts play. pauseGame true,
    /// from Init, keeps IsInGame false while the modal is up; false, from ShowPregameModal, leaves
    /// the game running, and the grid is disabled in both cases.
    /// </summary>
    private IEnumerator CR_ShowObjectives(Level level, bool pauseGame = true)
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = !pauseGame;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;
        // Runs before the modal opens; SetActivePowerState is also called on every move and timer
        // update.
        SaveableSingleton<GameManager>.Instance.Game.SetActivePowerState();

        yield return new WaitForSeconds(pregameModalEntryDelay);

        // Waits first for the modal's show coroutine, then until no modal of any kind is open.
        yield return StartCoroutine(MonoSingleton<UIManager>.Instance.PregameModal.CR_Show(level, !pauseGame));
        yield return new WaitWhile(() => MonoSingleton<UIManager>.Instance.ScreenManager.HasModalOpen);

        yield return new WaitForSeconds(0.5f);

        if (!SaveableSingleton<TutorialManager>.Instance.IsTutorialDisabled)
        {
            // Each gift tutorial runs only on its own level ID while its step is still Step1. The
            // step advances before the modal and again after the gift, so the gift is not granted
            // twice.
            if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.HintTutorialLevelID && SaveableSingleton<TutorialManager>.Instance.HintsStep == TutorialHints.Step1)
            {
                SaveableSingleton<TutorialManager>.Instance.NextHintsScreenStep();

                SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.HintsModal);
            
                yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

                // The gift is added through BuyPowerUp with the tutorial's amount, after the
                // explanation modal has been closed.
                SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Hint, SaveableSingleton<TutorialManager>.Instance.HintGiftAmount);

                MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitSuccess(SaveableSingleton<TutorialManager>.Instance.HintGiftAmount,
                    string.Format("You received {0} Hints!", SaveableSingleton<TutorialManager>.Instance.HintGiftAmount),
                    SaveableSingleton<TutorialManager>.Instance.HintGiftIcon, false, PowerUpType.Hint);

                // Called right after the success modal is set up; this screen does not wait for
                // that modal to close.
                SaveableSingleton<GameManager>.Instance.PowerUpManager.ResumeInGame();

                SaveableSingleton<TutorialManager>.Instance.NextHintsScreenStep();
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.SwapTutorialLevelID && SaveableSingleton<TutorialManager>.Instance.SwapsStep == TutorialSwaps.Step1)
            {
                SaveableSingleton<TutorialManager>.Instance.NextSwapsScreenStep();

                SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.SwapsModal);
                
                yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

                SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Swap, SaveableSingleton<TutorialManager>.Instance.SwapGiftAmount);

                MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitSuccess(SaveableSingleton<TutorialManager>.Instance.SwapGiftAmount,
                    string.Format("You received {0} Swaps!", SaveableSingleton<TutorialManager>.Instance.SwapGiftAmount),
                    SaveableSingleton<TutorialManager>.Instance.SwapGiftIcon, false, PowerUpType.Swap);

                SaveableSingleton<GameManager>.Instance.PowerUpManager.ResumeInGame();

                SaveableSingleton<TutorialManager>.Instance.NextSwapsScreenStep();
            }
            else if (level.LevelNumber == SaveableSingleton<TutorialManager>.Instance.ShuffleTutorialLevelID && SaveableSingleton<TutorialManager>.Instance.ShufflesStep == TutorialShuffles.Step1)
            {
                SaveableSingleton<TutorialManager>.Instance.NextShufflesScreenStep();

                SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.ShufflesModal);
                
                yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);
                
                SaveableSingleton<GameManager>.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Shuffle, SaveableSingleton<TutorialManager>.Instance.ShuffleGiftAmount);

                MonoSingleton<UIManager>.Instance.PurchaseSuccessModal.InitSuccess(SaveableSingleton<TutorialManager>.Instance.ShuffleGiftAmount,
                    string.Format("You received {0} Shuffles!", SaveableSingleton<TutorialManager>.Instance.ShuffleGiftAmount),
                    SaveableSingleton<TutorialManager>.Instance.ShuffleGiftIcon, false, PowerUpType.Shuffle);

                SaveableSingleton<GameManager>.Instance.PowerUpManager.ResumeInGame();

                SaveableSingleton<TutorialManager>.Instance.NextShufflesScreenStep();
            }
        }

        // Reached on every path, so play and grid input are always restored and the start-of-game
        // power is set up, including after a mid-level ShowPregameModal.
        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        SaveableSingleton<GameManager>.Instance.Game.InitStartOfGamePower();
    }

    /// <summary>
    /// Scripted character power tutorial. Each stage hides the character and locks the grid while a
    /// modal explains, then restores them and hints the next scripted word. Progress relies on
    /// TutorialManager advancing CharacterPowerStep from gameplay, and CharacterPowerLevelWords
    /// needs at least four entries.
    /// </summary>
    private IEnumerator CR_CharacterPowerTutorial()
    {
        // The steps are restarted so the waits below begin from the first step even if an earlier
        // attempt left the level part way through.
        SaveableSingleton<TutorialManager>.Instance.RestartCharacterSteps();

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        // true means the character flies out, which clears the space the modal uses; false later
        // brings it back.
        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.CharacterIntroModal);
        
        //wait for intro modal close
        yield return new WaitForEndOfFrame();
        // WaitWhile passes as soon as CurrentModal is null, so the modal must already be current
        // when this is first checked; the end-of-frame yields on either side of each modal wait
        // give it that frame.
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        // The hint marks the first scripted word on the grid; false is the second argument to
        // PowerUpManager.GetHint for every tutorial hint in this class.
        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[0], false);

        StartCoroutine(CR_MoveOwl(false));

        // Advanced elsewhere when the player completes the hinted word; the coroutine does nothing
        // until then.
        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step2);

        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.75f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.CharacterSmallBombModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[1], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step3);

        yield return new WaitForSeconds(1f);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[2], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step4);

        StartCoroutine(CR_MoveOwl(true));
        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        yield return new WaitForSeconds(0.75f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.CharacterContinueModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        StartCoroutine(CR_MoveOwl(false));

        yield return new WaitForSeconds(0.5f);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[3], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step4a);
        // The float cast keeps the ratio from truncating to 0. With Target 10, progress 5 gives
        // exactly 0.5 and keeps waiting; 6 gives 0.6 and continues.
        yield return new WaitUntil(() => ((float)goalProgress) / SaveableSingleton<GameManager>.Instance.CurrentLevel.Target > 0.5f);

        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.25f);

        // Advanced once before the wardrobe modal and once after it closes.
        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.CharacterWardrobeModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
    }

    /// <summary>
    /// Active power tutorial. It waits until the player either uses the power or reaches a set
    /// progress; in the second case it explains the power and fires it for them. The tutorial is
    /// only closed out once the level-over modal appears.
    /// </summary>
    private IEnumerator CR_ActivePowerTutorial()
    {
        // Keeps CR_IncreaseMovesRemaining from re-enabling the grid while this tutorial controls
        // it.
        isTutorial = true;

        SaveableSingleton<TutorialManager>.Instance.RestartActivePowerSteps();
        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.ActivePowerIntroModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;
        // Refreshed after the intro modal so the power button reflects the state now that play has
        // started.
        SaveableSingleton<GameManager>.Instance.Game.SetActivePowerState();

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<TutorialManager>.Instance.NextActivePowerStep();

        // Ends on whichever happens first: goalProgress reaching ProgressBeforeForcedActiveModal,
        // or the step reaching Step4 because the power was used.
        yield return new WaitUntil(() => goalProgress >= SaveableSingleton<TutorialManager>.Instance.ProgressBeforeForcedActiveModal || SaveableSingleton<TutorialManager>.Instance.ActivePowerStep == TutorialActivePower.Step4);

        // Only a step still at Step2 triggers the forced path; a player who already used the power
        // skips it.
        if (SaveableSingleton<TutorialManager>.Instance.ActivePowerStep == TutorialActivePower.Step2)
        {
            StartCoroutine(CR_MoveOwl(true));
            yield return new WaitForSeconds(0.25f);

            SaveableSingleton<TutorialManager>.Instance.NextActivePowerStep();
            SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.ForcePowerModal);

            yield return new WaitForEndOfFrame();
            yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

            yield return new WaitForEndOfFrame();
            StartCoroutine(CR_MoveOwl(false));

            // Fires the power as if the button were pressed, which also sets isUsingPower and
            // plays the FinalHint sound when that power is active.
            UseCharacterPower();
        }

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.ActivePowerStep == TutorialActivePower.Step4);
        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.PowerUsedModal);
        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        StartCoroutine(CR_MoveOwl(false));
      
        yield return new WaitForEndOfFrame();
        // Holds the last step change until the level-over modal is current, so the tutorial is
        // only completed once the level ends.
        yield return new WaitUntil(() => MonoSingleton<UIManager>.Instance.ScreenManager.CurrentModal == MonoSingleton<UIManager>.Instance.LevelOverModal);

        yield return new WaitForEndOfFrame();

        SaveableSingleton<TutorialManager>.Instance.NextActivePowerStep();

        isTutorial = false;
    }

    /// <summary>
    /// Topic words tutorial: it hints three scripted topic words one after another, then opens a
    /// quick definition of the third and a modal about the topic word list. TopicWords needs at
    /// least three entries.
    /// </summary>
    private IEnumerator CR_TopicWordsTutorial()
    {
        isTutorial = true;

        SaveableSingleton<GameManager>.Instance.Game.InitStartOfGamePower();
        SaveableSingleton<TutorialManager>.Instance.RestartTopicsWordsTutorial();

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;
        // The power-ups panel stays hidden for the rest of this level; Init shows it again for the
        // next level.
        powerupsContainer.SetActive(false);

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.TopicWordsIntroModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();

        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.TopicWords[0], false);

        // Each wait holds until gameplay advances TopicWordsStep after the hinted word is found.
        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step3);

        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.TopicWords[1], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step4);

        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.TopicWords[2], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step5);

        yield return new WaitForSeconds(0.25f);

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.QuickDefineModal);
        
        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        // Opens the definition of the last scripted word directly, then waits below until every
        // modal is closed.
        MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<TutorialManager>.Instance.TopicWords[2]);

        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => MonoSingleton<UIManager>.Instance.ScreenManager.HasModalOpen);

        yield return new WaitForEndOfFrame();

        // Shown only after the definition modal and any other modal have closed, so the two never
        // stack.
        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.TopicWordsListModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();

        StartCoroutine(CR_MoveOwl(false));

        isTutorial = false;
    }

    /// <summary>
    /// Word length tutorial, built like the first-level tutorial: two explanation stages with
    /// hinted words between them. WordLengthLevelWords needs at least three entries.
    /// </summary>
    private IEnumerator CR_WordLengthTutorial()
    {
        isTutorial = true;

        SaveableSingleton<GameManager>.Instance.Game.InitStartOfGamePower();
        SaveableSingleton<TutorialManager>.Instance.RestartWordLengthSteps();

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;
        powerupsContainer.SetActive(false);

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.WordLengthModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<TutorialManager>.Instance.NextWordLengthStep();

        // Here the hint is issued before the grid is unlocked, unlike the other tutorials, so the
        // first word is marked when play begins.
        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[0], false);

        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step3);

        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.BombAddsToLengthModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[1], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step4);

        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[2], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step5);

        StartCoroutine(CR_MoveOwl(true));
        yield return new WaitForSeconds(0.25f);

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.FinishWordLengthModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        SaveableSingleton<TutorialManager>.Instance.NextWordLengthStep();

        StartCoroutine(CR_MoveOwl(false));

        isTutorial = false;
    }

    /// <summary>
    /// Shared by the score attack, hangman, time trial and buddy tile tutorials: TutorialManager
    /// supplies the modal and its step callbacks. The intro is one modal, with no scripted words.
    /// </summary>
    private IEnumerator CR_NewGameModeTutorial(TutorialModal modal, Action nextStep, Action resetSteps)
    {
        isTutorial = true;

        SaveableSingleton<GameManager>.Instance.Game.InitStartOfGamePower();
        // resetSteps runs before the modal and nextStep after it closes, so the tutorial restarts
        // each time the level is played.
        resetSteps();

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(modal);
        // No end-of-frame yield comes before this wait, so it relies on ShowTutorialModal making
        // the modal current at once.
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        nextStep();

        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        StartCoroutine(CR_MoveOwl(false));

        isTutorial = false;
    }

    /// <summary>
    /// First-level tutorial: it explains tile selection, hints two words, explains bombs, hints a
    /// third word, then shows the finishing modal. FirstLevelWords needs at least three entries.
    /// </summary>
    private IEnumerator CR_ShowFirstLevelTutorial()
    {
        isTutorial = true;

        SaveableSingleton<GameManager>.Instance.Game.InitStartOfGamePower();
        SaveableSingleton<TutorialManager>.Instance.RestartFirstScreenSteps();

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        MonoSingleton<GridManager>.Instance.IsInteractable = false;
        powerupsContainer.SetActive(false);

        StartCoroutine(CR_MoveOwl(true));

        // Advanced once before the first modal and once after it, matching the step values the
        // waits below expect.
        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.SelectTilesModal);

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();
        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        MonoSingleton<GridManager>.Instance.IsInteractable = true;

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[0], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step4);

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[1], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step5);

        yield return new WaitForSeconds(0.25f);

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.UseBombModal);
        
        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();

        SaveableSingleton<GameManager>.Instance.PowerUpManager.GetHint(SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[2], false);

        yield return new WaitUntil(() => SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step7);

        yield return new WaitForSeconds(0.25f);

        StartCoroutine(CR_MoveOwl(true));

        SaveableSingleton<TutorialManager>.Instance.ShowTutorialModal(SaveableSingleton<TutorialManager>.Instance.FinishFirstLevelModal);

        // Advanced right after showing the final modal rather than after it closes, unlike the
        // other stages.
        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();

        yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForEndOfFrame();

        StartCoroutine(CR_MoveOwl(false));

        isTutorial = false;
    }

    /// <summary>
    /// Called after each move: updates the counter, turns the urgent pulse and the character's
    /// worry on below 4 moves, and plays the move sound. At 3 moves both turn on, but the urgent
    /// pulse only while IsInGame is true.
    /// </summary>
    public void UpdateMovesRemaining(int moves)
    {
        actionsOrTimerText.text = moves.ToString();
        actionsAnimator.SetBool(ANIM_URGENT_PARAM, moves < 4 && SaveableSingleton<GameManager>.Instance.IsInGame);
        // A new worry coroutine is started on every call; each waits for the character, then sets
        // the bool.
        StartCoroutine(CR_SetOwlWorried(moves < 4));
        movesRemainingSoundHelper.OnTurnsRemaining(moves);

        SaveableSingleton<GameManager>.Instance.Game.SetActivePowerState();
    }

    /// <summary>
    /// Starts the animated count-up without waiting for it; CR_IncreaseMovesRemaining re-enables
    /// the grid when the count-up ends, unless a tutorial is running.
    /// </summary>
    public void IncreaseMovesRemaining(float currentMoves, float finalMoves, bool isTimed = false)
    {
        StartCoroutine(CR_IncreaseMovesRemaining(currentMoves, finalMoves, isTimed));
    }

    /// <summary>
    /// Raises the counter one unit at a time with a pulse per unit. From 5 to 8 it shows 6, 7, 8,
    /// since i runs from currentMoves + 1 while i &lt; finalMoves + 1. Timed counts are shown as
    /// m:ss through UpdateTimer.
    /// </summary>
    private IEnumerator CR_IncreaseMovesRemaining(float currentMoves, float finalMoves, bool isTimed)
    {
        if (isTimed)
        {
            for (float i = currentMoves + 1; i < finalMoves + 1; i++)
            {
                // Goes through UIManager's InGameScreen to reach UpdateTimer, so the m:ss text and
                // urgent state follow the same rules as the live clock.
                MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTimer(i);

                for (float t = 0; t < 1; t += Time.deltaTime * timePulseLerpSpeed)
                {
                    float scale = Mathf.Lerp(1, timePulseScale, scorePulseCurve.Evaluate(t));
                    actionsOrTimerText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    yield return new WaitForEndOfFrame();
                }

                actionsOrTimerText.gameObject.transform.localScale = new Vector3(movePulseScale, movePulseScale, movePulseScale);

                for (float t = 1f; t > 0f; t -= Time.deltaTime * timePulseLerpSpeed)
                {
                    float scale = Mathf.Lerp(1, timePulseScale, scorePulseCurve.Evaluate(t));
                    actionsOrTimerText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    yield return new WaitForEndOfFrame();
                }

                actionsOrTimerText.gameObject.transform.localScale = Vector3.one;
            }

            // After added time, the character stays worried only if fewer than 10 seconds remain.
            StartCoroutine(CR_SetOwlWorried(finalMoves < 10));

            // IsInGame is set back to true only on the timed branch, after this half-second stall.
            yield return new WaitForSeconds(0.5f); //stall before resuming the game
            SaveableSingleton<GameManager>.Instance.IsInGame = true;
        }
        else
        {
            // For moves, each value is written as a plain number before its pulse.
            for (float i = currentMoves + 1; i < finalMoves + 1; i++)
            {
                actionsOrTimerText.text = i.ToString();

                for (float t = 0; t < 1; t += Time.deltaTime * movePulseLerpSpeed)
                {
                    float scale = Mathf.Lerp(1, movePulseScale, scorePulseCurve.Evaluate(t));
                    actionsOrTimerText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    yield return new WaitForEndOfFrame();
                }

                actionsOrTimerText.gameObject.transform.localScale = new Vector3(movePulseScale, movePulseScale, movePulseScale);

                for (float t = 1f; t > 0f; t -= Time.deltaTime * movePulseLerpSpeed)
                {
                    float scale = Mathf.Lerp(1, movePulseScale, scorePulseCurve.Evaluate(t));
                    actionsOrTimerText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    yield return new WaitForEndOfFrame();
                }

                actionsOrTimerText.gameObject.transform.localScale = Vector3.one;
            }

            // For moves, the worry threshold matches UpdateMovesRemaining: below 4.
            StartCoroutine(CR_SetOwlWorried(finalMoves < 4));
        }

        // Restores grid input after added moves or time, except while a tutorial holds the grid.
        if (!IsTutorial)
        {
            MonoSingleton<GridManager>.Instance.IsInteractable = true;
        }
    }

    /// <summary>
    /// Formats seconds as m:ss: 74.6 gives minutes 1, seconds 14, shown as "1:14".
    /// </summary>
    public void UpdateTimer(float time)
    {
        minutes = Mathf.FloorToInt(time / 60);
        seconds = Mathf.FloorToInt(time - minutes * 60);
        actionsOrTimerText.text = string.Format("{0:0}:{1:00}", minutes, seconds);

        // Urgent only in the last minute with 1 to 14 seconds left while in game; at 0:00 or from
        // 0:15 up it is off.
        actionsAnimator.SetBool(ANIM_URGENT_PARAM, minutes == 0 && seconds < 15 && seconds > 0 && SaveableSingleton<GameManager>.Instance.IsInGame);
        SaveableSingleton<GameManager>.Instance.Game.SetActivePowerState();
    }

    /// <summary>
    /// Shows progress toward the level Target with the mode's font icon; Target 10 with progress 12
    /// shows "icon 10/10".
    /// </summary>
    public void UpdateTarget(int progress)
    {
        // The clamped value is also what the tutorials poll through goalProgress.
        goalProgress = Mathf.Min(progress, SaveableSingleton<GameManager>.Instance.CurrentLevel.Target);
        goalOrHighScoreText.text = string.Format("{0} {1}/{2}", SaveableSingleton<LevelManager>.Instance.GetFontIconForMode(SaveableSingleton<GameManager>.Instance.CurrentLevel.Mode,
            SaveableSingleton<GameManager>.Instance.CurrentLevel.TargetWordLength), goalProgress, SaveableSingleton<GameManager>.Instance.CurrentLevel.Target);
    }

    /// <summary>
    /// Shows the word being built and restarts the score animation. An empty word after a valid one
    /// shows the remembered word dimmed instead of a blank tray.
    /// </summary>
    public void UpdateLetterTray(string word, int wordScore, int multiplier, bool isValidWord)
    {
        if (isValidWord)
        {
            lastValidWord = word;
        }

        // A blank word with nothing remembered, as after Init, simply clears the tray.
        if (string.IsNullOrEmpty(word) && !string.IsNullOrEmpty(lastValidWord))
        {
            currentWordText.text = lastValidWord;
            StartCoroutine(CR_HalfFadeWordText());
        }
        else
        {
            currentWordText.text = word;
        }

        // Only one score animation runs at a time; the newest call stops the previous one wherever
        // it is.
        if (updateCurrentScoreCR != null)
        {
            StopCoroutine(updateCurrentScoreCR);
        }
        updateCurrentScoreCR = StartCoroutine(CR_UpdateCurrentScore(wordScore, multiplier, isValidWord));
    }

    /// <summary>
    /// Runs t from 1 down to 0, so the word's alpha follows scorePulseCurve backwards between 1 and
    /// 0.5; with a 0 to 1 curve the word dims to half. The dictionary button appears at the end.
    /// </summary>
    private IEnumerator CR_HalfFadeWordText()
    {
        for (float t = 1; t > 0; t -= Time.deltaTime * progressLerpSpeed)
        {
            currentWordText.alpha = Mathf.Lerp(0.5f, 1, scorePulseCurve.Evaluate(t));
            yield return new WaitForEndOfFrame();
        }

        dictionaryButton.SetActive(true);
    }

    /// <summary>
    /// Updates the running score and, for a positive score, starts the count-up and bar animations
    /// from the values on screen. goal is the full-bar score; callers in this class pass
    /// StarTargets[2].
    /// </summary>
    public void UpdateTotalScoreText(int score, int goal)
    {
        currentScoreText.text = score.ToString();

        // A score of 0 or below snaps the bar to its minimum and the text to 0 without animation.
        if (score > 0)
        {
            if (updateTotalScoreCR != null)
            {
                StopCoroutine(updateTotalScoreCR);
            }

            updateTotalScoreCR = StartCoroutine(CR_UpdateTotalScore(score));

            if (updateProgressCR != null)
            {
                StopCoroutine(updateProgressCR);
            }

            updateProgressCR = StartCoroutine(CR_UpdateProgressBar(score, goal));
        }
        else
        {
            // The snap uses the slider's own minimum, while the animated path writes fractions
            // 0..1 straight to value, so the slider is expected to span 0 to 1.
            progressBar.value = progressBar.minValue;
            currentScoreText.text = "0";
        }
    }

    /// <summary>
    /// Animates the tray score for one update. A valid word flashes and fades its score and may
    /// show a bonus overlay; a score of 0 fades the label out; otherwise the base score and
    /// multiplier are shown with a pulse.
    /// </summary>
    private IEnumerator CR_UpdateCurrentScore(int wordScore, int multiplier, bool isValidWord)
    {
        // Integer division: 30 points at x3 shows "+ 10"; a multiplier of 0 would throw
        // DivideByZeroException.
        int baseWordScore = wordScore / multiplier;

        if (isValidWord)
        {
            // The overlay is shown only at or above the brilliant threshold and only when no
            // overlay is already up.
            if (!bonusOverlayShowing && wordScore >= SaveableSingleton<GameManager>.Instance.Game.BrilliantWordScoreThreshold)
            {
                bonusOverlayShowing = true;
                wordOverlayAnimator.gameObject.SetActive(true);

                // Checked inside the brilliant branch, so a score at or above both thresholds gets
                // the eggcellent trigger.
                if (wordScore >= SaveableSingleton<GameManager>.Instance.Game.EggcellentWordScoreThreshold)
                {
                    wordOverlayAnimator.SetTrigger("TrigEggcellent2");
                }
                else
                {
                    wordOverlayAnimator.SetTrigger("TrigBrilliant");
                }

                wordOverlayText.text = string.Format("+{0}", wordScore);

                OwlHappyJump();

                StartCoroutine(CR_DisableWordOverlay());
            }

            // The multiplier label is cleared as soon as a word is accepted.
            multiplierText.text = string.Empty;

            // Colour, scale and alpha all follow the same curve value, so the score turns to the
            // valid colour, swells and fades out together.
            for (float t = 0; t < 1; t += Time.deltaTime * movePulseLerpSpeed)
            {
                Color c = Color.Lerp(wordScoreColour, validWordScoreColour, scorePulseCurve.Evaluate(t));
                currentWordScoreText.color = c;

                float scale = Mathf.Lerp(1, movePulseScale, scorePulseCurve.Evaluate(t));
                currentWordScoreText.gameObject.transform.localScale = new Vector3(scale, scale, scale);

                float alpha = Mathf.Lerp(1, 0, scorePulseCurve.Evaluate(t));
                currentWordScoreText.alpha = alpha;
                yield return new WaitForEndOfFrame();
            }

            // After the pulse, the label is reset to empty text, full alpha, base colour and unit
            // scale, ready for the next word.
            currentWordScoreText.gameObject.transform.localScale = new Vector3(movePulseScale, movePulseScale, movePulseScale);
            currentWordScoreText.text = string.Empty;
            currentWordScoreText.alpha = 1;
            currentWordScoreText.color = wordScoreColour;
            currentWordScoreText.gameObject.transform.localScale = Vector3.one;

            dictionaryButton.SetActive(true);

            // Dims the accepted word afterward, which also shows the dictionary button again.
            yield return StartCoroutine(CR_HalfFadeWordText());
        }
        else if (wordScore == 0)
        {
            // The dictionary button is hidden for an empty or zero-score tray, since no word is
            // accepted.
            dictionaryButton.SetActive(false);

            // Twice progressLerpSpeed, so this fade takes half as long as the word dimming.
            for (float t = 1; t > 0; t -= Time.deltaTime * progressLerpSpeed * 2)
            {
                currentWordScoreText.alpha = Mathf.Lerp(0, 1, scorePulseCurve.Evaluate(t));
                yield return new WaitForEndOfFrame();
            }

            currentWordScoreText.text = string.Empty;
            currentWordScoreText.alpha = 1;
            currentWordText.alpha = 1;
        }
        else
        {
            // A scoring but not yet valid word: both texts are returned to full alpha in case an
            // earlier fade left them dim.
            dictionaryButton.SetActive(false);

            currentWordText.alpha = 1;
            currentWordScoreText.alpha = 1;

            // A multiplier of 1 or less shows no multiplier label.
            if (multiplier > 1)
            {
                string mult = "x" + multiplier;

                // Either way the label ends up showing mult.
                if (multiplierText.text == string.Empty)
                {
                    
                    multiplierText.text = mult;
                }

                if (mult != multiplierText.text)
                {
                    multiplierText.text = mult;
                }
            }
            else
            {
                multiplierText.text = string.Empty;
            }

            currentWordScoreText.text = "+ " + baseWordScore;

            for (float t = 0; t < 1; t += Time.deltaTime * movePulseLerpSpeed)
            {
                float scale = Mathf.Lerp(1, movePulseScale, scorePulseCurve.Evaluate(t));
                currentWordScoreText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                yield return new WaitForEndOfFrame();
            }

            currentWordScoreText.gameObject.transform.localScale = new Vector3(movePulseScale, movePulseScale, movePulseScale);

            for (float t = 1; t > 0; t -= Time.deltaTime * movePulseLerpSpeed)
            {
                float scale = Mathf.Lerp(1, movePulseScale, scorePulseCurve.Evaluate(t));
                currentWordScoreText.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                yield return new WaitForEndOfFrame();
            }

            currentWordScoreText.gameObject.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Counts the shown score from its current value to the new score, filling stars as their
    /// targets are passed.
    /// </summary>
    private IEnumerator CR_UpdateTotalScore(int score)
    {
        int newScore = score;
        // Starting from currentScore keeps the count going on from where an interrupted count-up
        // stopped.
        int startScore = currentScore;
        // Stored before the animation so bonus fireworks build on the final total.
        currentScoreForBonus = newScore;

        for (float t = 0; t < 1; t += Time.deltaTime * progressLerpSpeed)
        {
            float lerpScore = Mathf.Lerp(startScore, newScore, scoreProgressCurve.Evaluate(t));

            for (int i = 0; i < stars.Count; i++)
            {
                // Each qualifying star not yet reached calls AchieveNextStar, which fills the next
                // star in list order, not necessarily star i.
                if (lerpScore >= SaveableSingleton<GameManager>.Instance.CurrentLevel.StarTargets[i] && !stars[i].IsReached)
                {
                    AchieveNextStar();
                }
            }

            currentScoreText.text = Mathf.Floor(lerpScore).ToString();
            currentScore = Mathf.FloorToInt(lerpScore);
            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact target, then checks the stars again, since a frame's step can end the
        // loop without reaching a target the final score meets.
        currentScore = newScore;

        for (int i = 0; i < stars.Count; i++)
        {
            if (currentScore >= SaveableSingleton<GameManager>.Instance.CurrentLevel.StarTargets[i] && !stars[i].IsReached)
            {
                AchieveNextStar();
            }
        }

        yield return new WaitForEndOfFrame();

        currentScoreText.text = currentScore.ToString();

        // Cleared so later code can tell that no count-up is running.
        updateTotalScoreCR = null;
    }

    /// <summary>
    /// Places each star along a 315-unit bar in proportion to its target. With targets 100, 200 and
    /// 400, stars sit at 78.75 - 10 = 68.75, 157.5 - 10 = 147.5 and 315.
    /// </summary>
    private void PlaceProgressStars(Level level)
    {
        for (int i = 0; i < stars.Count; i++)
        {
            // The float cast keeps the ratio from truncating to 0 for every star but the last.
            float anchorX = (float)level.StarTargets[i] / level.StarTargets[2] * 315;

            // Every star but the last is pulled back 10 units; the last stays at the bar's end.
            if (i != stars.Count - 1)
            {
                anchorX -= 10;
            }

            stars[i].Init(i < level.StarsAchieved, anchorX);
        }
    }

    /// <summary>
    /// Fills the bar to score divided by goal, capped at 1: 300 of 400 ends at 0.75, and 500 of 400
    /// ends at 1.
    /// </summary>
    private IEnumerator CR_UpdateProgressBar(int score, int goal)
    {
        float startValue = progressBar.value;
        // The cast keeps this from being integer division, which would give 0 below the goal.
        float endValue = Mathf.Min((float)score / goal, 1);

        for (float t = 0; t < 1; t += Time.deltaTime * progressLerpSpeed)
        {
            float fillValue = Mathf.Lerp(startValue, endValue, scoreProgressCurve.Evaluate(t));
            progressBar.value = fillValue;
            yield return new WaitForEndOfFrame();
        }

        // Written after the loop because the last frame's t can stop short of 1.
        progressBar.value = endValue;

        updateProgressCR = null;
    }

    private void AchieveNextStar()
    {
        // Guards against filling past the last star when several targets are passed at once.
        if (currentStars < stars.Count)
        {
            stars[currentStars].ScoreReached();
            currentStars++;
        }
    }

    /// <summary>
    /// Shows the topic word bonus overlay even if a brilliant overlay is already showing, and
    /// restarts the single tracked hide coroutine.
    /// </summary>
    public void TopicWordBonus(int topicWordScore)
    {
        bonusOverlayShowing = true;
        wordOverlayAnimator.gameObject.SetActive(true);
        wordOverlayAnimator.SetTrigger("TrigTopicWordBonus2");
        wordOverlayText.text = string.Format("+{0}", topicWordScore);

        if (disableWordOverlayCR != null)
        {
            StopCoroutine(disableWordOverlayCR);
        }
        disableWordOverlayCR = StartCoroutine(CR_DisableWordOverlay());
    }

    /// <summary>
    /// Hides the overlay once its animator reaches the InactiveText state on layer 0; until then
    /// the overlay stays up and bonusOverlayShowing stays set.
    /// </summary>
    private IEnumerator CR_DisableWordOverlay()
    {
        yield return new WaitUntil(() => wordOverlayAnimator.GetCurrentAnimatorStateInfo(0).IsName("InactiveText"));
        wordOverlayAnimator.gameObject.SetActive(false);
        bonusOverlayShowing = false;
    }

    /// <summary>
    /// Pays out the end-of-level bonus as fireworks flying from the counter to random points in
    /// bonusSpawnZone. Each firework reports its bonus through a callback that raises the total
    /// score. The coroutine ends once every firework reports IsComplete, so a caller that yields on
    /// it waits for the whole show.
    /// </summary>
    public IEnumerator CR_ShowBonusScore(Referee referee)
    {
        // startValue keeps the unchunked count, so later pauses can be based on the fraction
        // already paid out.
        float value = referee.GetBonusValue();
        float startValue = value;
        int chunkModifier = 1;
        int i = 0;

        bool shouldChunk = referee is TimedReferee;

        // Only timed referees are chunked, and only when the bonus is above 5. One firework then
        // carries up to 5 units. A bonus of 23 becomes value 4.6: four fireworks of 5 units, then
        // a last one of 5 * 0.6 rounded, 3, for 23 in all.
        if (value > 5 && shouldChunk)
        {
            value /= 5;
            chunkModifier = 5;
        }

        // Every firework starts from the counter, since the bonus is paid from the remaining moves
        // or time.
        Vector3 startPos = actionsOrTimerText.transform.position;

        List<BonusScoreFirework> fireworks = new List<BonusScoreFirework>();

        // One pass per firework; a fractional value gives a smaller last firework through the
        // rounding below.
        while (value > 0)
        {
            // Fireworks come from PoolingManager and are re-parented and reset to unit scale each
            // time, so a reused instance starts clean.
            BonusScoreFirework firework = MonoSingleton<PoolingManager>.Instance.GetNextInactive(bonusScoreFireworkPrefab, true).GetComponent<BonusScoreFirework>();
            firework.gameObject.transform.SetParent(bonusSpawnZone.transform);
            firework.gameObject.transform.localScale = Vector3.one;
            firework.gameObject.SetActive(true);
            fireworks.Add(firework);

            // The target is a random point within the zone's bounds around its centre.
            Vector3 target = bonusSpawnZone.transform.position + new Vector3(UnityEngine.Random.Range(-bonusSpawnZone.bounds.extents.x, bonusSpawnZone.bounds.extents.x), UnityEngine.Random.Range(-bonusSpawnZone.bounds.extents.y, bonusSpawnZone.bounds.extents.y));

            int bonus = 0;

            // Each unit adds GetBonusAmount at a running index i, so one firework's bonus is the
            // sum of the consecutive amounts it covers. With a fractional value the loop runs
            // chunkModifier * value times, rounded to the nearest whole unit against float error.
            for (int j = 0; j < Mathf.RoundToInt(chunkModifier * Math.Min(value, 1)); j++)
            {
                bonus += referee.GetBonusAmount(i);
                i++;
            }

            // The remaining counter is cut by the same number of units this firework took.
            referee.ReduceRemainingUI(Mathf.RoundToInt(chunkModifier * Math.Min(value, 1)));

            // The callback runs when the firework delivers its bonus, independent of this loop's
            // timing.
            firework.Init(startPos, target, bonus,
                bonusReturn =>
            {
                // currentScoreForBonus moves to each new total, so returns stack: from 1000, a
                // firework returning 50 gives 1050, and a later one returning 40 gives 1090.
                UpdateTotalScoreText(currentScoreForBonus + bonusReturn, SaveableSingleton<GameManager>.Instance.CurrentLevel.StarTargets[2]);
            });

            value--;

            // Wait from the speed curve: with startValue 4.6, the first firework leaves value at
            // 3.6, so the curve is read at 1 - 3.6/4.6 ≈ 0.22. A negative curve value becomes no
            // wait.
            yield return new WaitForSeconds(Mathf.Max(bonusScoreSpeedCurve.Evaluate(Mathf.Clamp01(1 - value / startValue)), 0));
        }

        // Timed levels end with the clock shown at 0:00 once the time has been converted.
        if (referee is TimedReferee)
        {
            MonoSingleton<UIManager>.Instance.InGameScreen.UpdateTimer(0);
        }

        yield return new WaitUntil(() => fireworks.All(x => x.IsComplete));
    }

    /// <summary>
    /// isInteractable defaults to false, so a one-argument call shows the button but leaves it
    /// disabled.
    /// </summary>
    public void SetCharacterPowerButtonState(bool enable, bool isInteractable = false)
    {
        characterPowerButtonContainer.gameObject.SetActive(enable);
        characterPowerButton.interactable = isInteractable;
        
    }

    /// <summary>
    /// Marks the power in use, leaves the button visible but disabled, and triggers the current
    /// power. Only FinalHint plays a sound here.
    /// </summary>
    public void UseCharacterPower()
    {
        isUsingPower = true;
        SetCharacterPowerButtonState(true);
        SaveableSingleton<GameManager>.Instance.Game.Power.UsePower();

        if (SaveableSingleton<GameManager>.Instance.Game.Power.PowerType == PowerType.FinalHint)
        {
            spectrePowerSound.Play();
        }
    }

    /// <summary>
    /// Sends one sprite across the row of the target tile, then another up its column. Each pass
    /// takes about 1 / hoodiniSpeed seconds, about 0.33 s at 3, and both sprites stay 1.5 s before
    /// being destroyed.
    /// </summary>
    public IEnumerator CR_HoodiniFly(Transform tilesCrossPos)
    {
        // The exit button is disabled for the flight and is not re-enabled in this coroutine.
        ToggleExitButtonInteractivity(false);

        GameObject hoodini1 = Instantiate(sideHoodini, sideHoodiniStart);
        // Only y is taken from the tile, so the sprite crosses at the tile's height from the side
        // start to the side end.
        Vector3 startPos = new Vector3(sideHoodiniStart.position.x, tilesCrossPos.position.y);
        Vector3 endPos = new Vector3(sideHoodiniEndPos.position.x, tilesCrossPos.position.y);
        hoodiniPowerSound.Play();

        for (float t = 0; t < 1; t += Time.deltaTime * hoodiniSpeed)
        {
            Vector3 newPos = Vector3.Lerp(startPos, endPos, hoodiniFlyCurve.Evaluate(t));
            hoodini1.transform.position = newPos;
            yield return new WaitForEndOfFrame();
        }

        // Starts only after the side pass ends, so the two passes run one after the other.
        GameObject hoodini2 = Instantiate(bottomHoodini, bottomHoodiniStart);
        startPos = new Vector3(tilesCrossPos.position.x, bottomHoodiniStart.position.y);
        endPos = new Vector3(tilesCrossPos.position.x, bottomHoodiniEndPos.position.y);

        for (float t = 0; t < 1; t += Time.deltaTime * hoodiniSpeed)
        {
            Vector3 newPos = Vector3.Lerp(startPos, endPos, hoodiniFlyCurve.Evaluate(t));
            hoodini2.transform.position = newPos;
            yield return new WaitForEndOfFrame();
        }

        // Both sprites are held for 1.5 s before they are destroyed.
        yield return new WaitForSeconds(1.5f);

        Destroy(hoodini1);
        Destroy(hoodini2);
    }

    public void MoveOwl(bool isLeaving)
    {
        StartCoroutine(CR_MoveOwl(isLeaving));
    }

    /// <summary>
    /// Flies the character out or in. The worry state is cleared first, which also waits until a
    /// character exists, before its animator is used.
    /// </summary>
    public IEnumerator CR_MoveOwl(bool isLeaving)
    {
        yield return StartCoroutine(CR_SetOwlWorried(false));

        // Leaving also hides the topic word hint bubble.
        if (isLeaving)
        {
            topicWordHintContainer.SetActive(false);
            characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyUpAndOut");
        }
        else
        {
            // The exit button is disabled for the 0.5 s fly-in.
            ToggleExitButtonInteractivity(false);
            characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFlyInFromSide");
            yield return new WaitForSeconds(0.5f);
            ToggleExitButtonInteractivity(true);
        }

        // isLeaving is passed as the hide flag, so in Hangman the topic word tray hides while the
        // character is away and returns with it.
        ShowTopicWordTray(isLeaving);
    }

    private void OwlHappyJump()
    {
        StartCoroutine(CR_HappyJump());
    }

    /// <summary>
    /// Sets the worried bool once a character exists; several of these may wait at once, and each
    /// sets its value in turn.
    /// </summary>
    private IEnumerator CR_SetOwlWorried(bool isWorried)
    {
        yield return StartCoroutine(CR_WaitForOwl());
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsWorried", isWorried);
    }

    private IEnumerator CR_WaitForOwl()
    {
        yield return new WaitUntil(() => characterOccurance.CurrentCharacter != null);
    }

    /// <summary>
    /// Holds the really-happy bool for one second, then clears it.
    /// </summary>
    private IEnumerator CR_HappyJump()
    {
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsReallyHappy", true);
        yield return new WaitForSeconds(1);
        characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsReallyHappy", false);
    }

    /// <summary>
    /// In Hangman this toggles the tray; in other modes it only hides the hint, and only when
    /// hiding.
    /// </summary>
    private void ShowTopicWordTray(bool hide)
    {
        if (SaveableSingleton<GameManager>.Instance.Game.Mode == LevelMode.Hangman)
        {
            topicWordTray.gameObject.SetActive(!hide);
        }
        else if (hide)
        {
            DisableTopicWordHint();
            topicWordHintContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Queues a hint naming the first letter of a new topic word; an empty word is ignored and a
    /// pending hint is replaced.
    /// </summary>
    public void EnableTopicWordHint(string topicWord)
    {
        if (string.IsNullOrEmpty(topicWord))
        {
            return;
        }

        if (enableTopicWordHintCR != null)
        {
            StopCoroutine(enableTopicWordHintCR);
        }

        // The bubble is hidden at once and shown again by CR_EnableTopicWordHint after its delay.
        topicWordHintContainer.SetActive(false);
        topicWordHintText.text = "I see a new topic word starting with " + topicWord[0] + "!";
        enableTopicWordHintCR = StartCoroutine(CR_EnableTopicWordHint());
    }

    /// <summary>
    /// Waits until no tutorial modal is open, then a further second, before the character jumps and
    /// the hint appears.
    /// </summary>
    private IEnumerator CR_EnableTopicWordHint()
    {
        yield return new WaitWhile(() => SaveableSingleton<TutorialManager>.Instance.CurrentModal != null);

        yield return new WaitForSeconds(1f);

        OwlHappyJump();
        AnimateTopicWordHint();
    }

    /// <summary>
    /// Called from OnDisable, Init and ShowTopicWordTray; stops any pending hint and hides the
    /// bubble.
    /// </summary>
    public void DisableTopicWordHint()
    {
        if (enableTopicWordHintCR != null)
        {
            StopCoroutine(enableTopicWordHintCR);
        }

        topicWordHintContainer.SetActive(false);
    }

    public void AnimateTopicWordHint()
    {
        topicWordHintContainer.SetActive(true);
    }

    /// <summary>
    /// Pauses play while the topic words modal is open; OnModalClosed resumes it.
    /// </summary>
    public void ShowTopicWordsModal()
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        // A one-shot subscription: OnModalClosed removes itself, so play resumes on the next modal
        // close, whichever modal that is.
        ScreenManager.OnModalClosed += OnModalClosed;
        MonoSingleton<UIManager>.Instance.TopicWordsModal.OpenForTopic(SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic);
    }

    /// <summary>
    /// Sets both interactivity and tint, so the button always looks the way it behaves.
    /// </summary>
    public void ToggleExitButtonInteractivity(bool isInteractable)
    {
        exitButton.interactable = isInteractable;
        exitButton.image.color = isInteractable ? Color.white : disabledExitColor;
    }

    /// <summary>
    /// Opens the exit modal only when no other modal is current, and flies the character out first.
    /// </summary>
    public void ShowExitGameModal()
    {
        if (MonoSingleton<UIManager>.Instance.ScreenManager.CurrentModal == null)
        {
            StartCoroutine(CR_MoveOwl(true));
            MonoSingleton<UIManager>.Instance.ExitGameModal.Show();
        }
    }

    /// <summary>
    /// The quit is logged with the level number before the game is exited and the level select is
    /// shown.
    /// </summary>
    public void ConfirmExitGame()
    {
        MonoSingleton<AnalyticsManager>.Instance.LogLevelQuit(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber);
        SaveableSingleton<GameManager>.Instance.Game.ExitGame();
        MonoSingleton<UIManager>.Instance.ReturnToLevelSelect(false, false);
    }

    /// <summary>
    /// Defines the word shown in the tray, which after a cleared tray is the last valid word.
    /// </summary>
    public void OpenDefinitionModal()
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        ScreenManager.OnModalClosed += OnModalClosed;
        MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(currentWordText.text);
    }

    /// <summary>
    /// Defines the current hangman word, not the tray text.
    /// </summary>
    public void OpenTopicWordDefinition()
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        ScreenManager.OnModalClosed += OnModalClosed;
        MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(SaveableSingleton<GameManager>.Instance.Game.HangmanHelper.CurrentWord);
    }

    /// <summary>
    /// pauseGame false leaves IsInGame true while the objectives modal is up.
    /// </summary>
    public void ShowPregameModal()
    {
        StartCoroutine(CR_ShowObjectives(SaveableSingleton<GameManager>.Instance.CurrentLevel, false));
    }

    /// <summary>
    /// Resumes play and unsubscribes, so each subscription handles exactly one close.
    /// </summary>
    private void OnModalClosed(UIModal closedModal)
    {
        SaveableSingleton<GameManager>.Instance.IsInGame = true;
        ScreenManager.OnModalClosed -= OnModalClosed;
    }

    //BANNER
    public void SetBannerHeight(float height)
    {
        // Moves the content down by the banner height; x is kept.
        moveableContent.anchoredPosition = new Vector2(moveableContent.anchoredPosition.x, -height);
        SaveableSingleton<TutorialManager>.Instance.SetBannerHeight(height);
        MonoSingleton<UIManager>.Instance.VictoryModal.SetBannerHeight(height);
        MonoSingleton<UIManager>.Instance.TopicWordsModal.SetBannerHeight(height);
        MonoSingleton<UIManager>.Instance.StoreModal.SetBannerHeight(height);
    }

    /// <summary>
    /// Shows an inspector button through NaughtyAttributes that applies a 60-unit banner offset.
    /// </summary>
    [NaughtyAttributes.Button]
    private void ForceBannerHeight()
    {
        SetBannerHeight(60);
    }
}
