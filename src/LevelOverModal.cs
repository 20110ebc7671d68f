/*
 * Shows the end-of-level modal for either a pass or a fail. PassLevel and FailLevel both call
 * LevelOver, which shows or hides panels and buttons according to the result, records new
 * best-word and longest-word marks in the GameManager, and starts the character's landing
 * animation. On a pass it also starts the score roll-up and the friend leaderboard lookup. The
 * chosen words and the ad flag are kept in fields for the later button handlers. Each button
 * handler clears the character's emotion bools before leaving.
 */
using System.Collections;
using System.Collections.Generic;
using MivoNor.Utils;
using MivoNor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelOverModal : UIModal
{
    [Header("References")]
    [SerializeField] private TextMeshProUGUI levelNameText = null;
    [SerializeField] private TextMeshProUGUI levelStatusText = null;
    [SerializeField] private StarsWidget starsWidget = null;
    [SerializeField] private PointOfSaleWidget pointOfSaleWidget = null;
    [SerializeField] private RectTransform scoreContainer = null;
    [SerializeField] private AnimationCurve lerpCurve = null;
    [SerializeField] private TextMeshProUGUI scoreText = null;
    [SerializeField] private RectTransform exitButton = null;
    [SerializeField] private Button nextLevelButton = null;
    [SerializeField] private Button retryLevelButton = null;
    [SerializeField] private CharacterOccurance characterOccurance = null;

    [Header("Objectives")]
    [SerializeField] private RectTransform objectivesContainer = null;
    [SerializeField] private TextMeshProUGUI levelTypeText = null;
    [SerializeField] private LevelObjectiveListItem objective = null;

    [Header("Highscores")]
    [SerializeField] private LevelLeaderboardsWidget leaderboards = null;

    [Header("Word Achievement References")]
    [SerializeField] private TextMeshProUGUI highestScoreText = null;
    [SerializeField] private TextMeshProUGUI highestScoringWordText = null;
    [SerializeField] private RectTransform highestScoreRecord = null;
    [SerializeField] private TextMeshProUGUI longestWordText = null;
    [SerializeField] private TextMeshProUGUI longestWordLengthText = null;
    [SerializeField] private RectTransform longestWordRecord = null;

    protected RectTransform _rectTransform;
    /// <summary>
    /// Kept from the last LevelOver call so DefineBestWord and DefineLongestWord can look the words
    /// up after the modal is shown.
    /// </summary>
    private string highestScoringWord;
    private string longestWord;
    /// <summary>
    /// Saved by LevelOver and passed on by NextLevel when returning to level select; FailLevel
    /// always sets it false.
    /// </summary>
    private bool showAd;

    public void LevelOver(bool didPass, int score, string _highestScoringWord, int highestWordScore, string _longestWord, Dictionary<string, bool> topicWords, bool showAd)
    {
        // Fetched once, on first use, because the offsets at the end of this method are set on
        // every call.
        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        this.showAd = showAd;

        // Read once here for the level name and the fail details; the pass branch and CR_ShowScore
        // read CurrentLevel again.
        Level level = SaveableSingleton<GameManager>.Instance.CurrentLevel;
        highestScoringWord = _highestScoringWord;
        longestWord = _longestWord;

        // Child components
        objectivesContainer.gameObject.SetActive(!didPass);
        scoreContainer.gameObject.SetActive(didPass);
        leaderboards.gameObject.SetActive(didPass);

        // Level Details
        levelNameText.text = "Level " + level.LevelNumber;
        levelStatusText.text = didPass ? "COMPLETE" : "FAILED";

        // Navigation
        exitButton.gameObject.SetActive(!didPass);
        nextLevelButton.gameObject.SetActive(didPass);
        retryLevelButton.gameObject.SetActive(!didPass);
        nextLevelButton.interactable = true;

        // Wrap Up
        SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.HideBanner();
        this.OpenSelf(true);
        ShowOwlbert(didPass);
        // Runs for both outcomes, so a failed level can still set a new best word or longest word.
        UpdateWordAchievements(highestScoringWord, highestWordScore, longestWord);

        if (didPass)
        {
            pointOfSaleWidget.gameObject.SetActive(false);
            AchieveStars(score);
            this.leaderboards.GetFriendScores(SaveableSingleton<GameManager>.Instance.CurrentLevel, score);

            // Centered Position
            this._rectTransform.offsetMax = new Vector2(this._rectTransform.offsetMax.x, 0);
        }
        else
        {
            // The fail branch loads the point-of-sale widget, fills the objective from the level
            // and then marks it failed.
            this.pointOfSaleWidget.Load();
            this.levelTypeText.text = SaveableSingleton<LevelManager>.Instance.GetFormattedLevelMode(level);
            this.objective.Set(level);
            this.objective.Fail();

            // Offset Position
            this._rectTransform.offsetMax = new Vector2(this._rectTransform.offsetMax.x, 60);
        }
    }

    public void PassLevel(int _score, string _highestScoringWord, int highestWordScore, string _longestWord, Dictionary<string, bool> _topicWords, bool showAd)
    {
        this.LevelOver(true, _score, _highestScoringWord, highestWordScore, _longestWord, _topicWords, showAd);
    }

    public void FailLevel(string _highestScoringWord, int _highestWordScore, string _longestWord, Dictionary<string, bool> _topicWords)
    {
        // A failed level reports a score of 0 and never shows an ad on the way back.
        this.LevelOver(false, 0, _highestScoringWord, _highestWordScore, _longestWord, _topicWords, false);
    }

    private void AchieveStars(int score)
    {
        StartCoroutine(CR_ShowScore(score));
    }

    /// <summary>
    /// Shows 0, waits 0.2 s, awards the level's star count for this score, then rolls the label up.
    /// Because t grows by deltaTime each frame, the roll-up takes about one second, and the curve
    /// shapes its pace. For example, with a score of 1200 and a curve value of 0.5, the label shows
    /// 600.
    /// </summary>
    private IEnumerator CR_ShowScore(int score)
    {
        // Set starting position and animate
        int startValue = 0;
        scoreText.text = startValue.ToString();

        // Slight pause before beginning animation
        yield return new WaitForSeconds(0.2f);

        // Show the stars
        this.starsWidget.EarnStars(SaveableSingleton<GameManager>.Instance.CurrentLevel.GetStarCount(score));

        // Roll the points score up
        for (float t = 0; t < 1f; t += Time.deltaTime * 1)
        {
            this.scoreText.text = Mathf.FloorToInt(Mathf.Lerp(startValue, score, this.lerpCurve.Evaluate(t))).ToString();
            yield return new WaitForEndOfFrame();
        }

        // Clamp the final value
        this.scoreText.text = score.ToString();
    }

    /// <summary>
    /// A record is replaced only when none is stored or the new value is strictly larger. With a
    /// stored best of 30, another 30-point word keeps the old word and hides the badge. A new best
    /// word is also sent to the leaderboard under its dictionary word ID. The labels always show
    /// this level's words, whether or not they set a record.
    /// </summary>
    private void UpdateWordAchievements(string highestScoringWord, int highestWordScore, string longestWord)
    {
        if (SaveableSingleton<GameManager>.Instance.HighestScoringWord == null ||
            SaveableSingleton<GameManager>.Instance.HighestWordScore < highestWordScore)
        {
            // Update highest score
            this.highestScoreRecord.gameObject.SetActive(true);
            SaveableSingleton<GameManager>.Instance.HighestScoringWord = highestScoringWord;
            SaveableSingleton<GameManager>.Instance.HighestWordScore = highestWordScore;

            // Report score
            MonoSingleton<PlayfabManager>.Instance.SetBestWordScoreLeaderboard(MonoSingleton<DictionaryManager>.Instance.GetWordID(highestScoringWord), highestWordScore);
        }
        else
        {
            this.highestScoreRecord.gameObject.SetActive(false);
        }

        // Compares by character count only, so a word of equal length keeps the stored one.
        if (SaveableSingleton<GameManager>.Instance.LongestWord == null ||
            SaveableSingleton<GameManager>.Instance.LongestWord.Length < longestWord.Length)
        {
            // Update longest word
            this.longestWordRecord.gameObject.SetActive(true);
            SaveableSingleton<GameManager>.Instance.LongestWord = longestWord;
        }
        else
        {
            this.longestWordRecord.gameObject.SetActive(false);
        }

        // Update labels
        this.highestScoringWordText.text = highestScoringWord;
        this.highestScoreText.text = string.Format("BEST WORD - {0} points", highestWordScore);
        this.longestWordText.text = longestWord;
        this.longestWordLengthText.text = string.Format("LONGEST WORD - {0} letters", longestWord.Length);
    }

    public void ShowOwlbert(bool didPass)
    {
        StartCoroutine(CR_OwlbertEnter(didPass));
    }

    /// <summary>
    /// Exactly one emotion bool ends up true: really happy on a pass, very sad on a fail, and plain
    /// happy is always cleared.
    /// </summary>
    private void SetOwlbertEmotion(bool didPass)
    {
        if (didPass)
        {
            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHappy", false);
            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsVerySad", false);

            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsReallyHappy", true);
        }
        else
        {
            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHappy", false);
            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsVerySad", true);

            this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsReallyHappy", false);
        }
    }

    /// <summary>
    /// Clears all three emotion bools; NextLevel, RetryLevel and ExitSelf call this so the
    /// character is left idle.
    /// </summary>
    private void IdleOwlbertAnimation()
    {
        this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsHappy", false);
        this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsVerySad", false);
        this.characterOccurance.CurrentCharacter.Animator.SetBool("BoolIsReallyHappy", false);
    }

    public void NextLevel()
    {
        // Disabled at once so a second tap cannot request another return; LevelOver enables it
        // again.
        nextLevelButton.interactable = false;
        IdleOwlbertAnimation();
        MonoSingleton<UIManager>.Instance.ReturnToLevelSelect(this.showAd, true);
    }

    public void RetryLevel()
    {
        IdleOwlbertAnimation();
        // Restarts the same level by its number; this method does not close the modal itself.
        SaveableSingleton<LevelManager>.Instance.StartLevel(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber);
    }

    public void ExitSelf()
    {
        IdleOwlbertAnimation();
        this.CloseSelf();
        // Returns without an ad, unlike NextLevel, which passes the stored flag.
        MonoSingleton<UIManager>.Instance.ReturnToLevelSelect(false, false);
    }

    public void OpenTopicWordsModal()
    {
        MonoSingleton<UIManager>.Instance.TopicWordsModal.OpenForTopic(SaveableSingleton<GameManager>.Instance.CurrentLevel.Topic);
    }

    public void DefineBestWord()
    {
        MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(this.highestScoringWord);
    }

    public void DefineLongestWord()
    {
        MonoSingleton<UIManager>.Instance.QuickDefineModal.DefineWord(this.longestWord);
    }

    /// <summary>
    /// Waits until a character exists, triggers the fall, then after a fixed 0.5 s triggers the
    /// landing and sets the emotion for the result.
    /// </summary>
    private IEnumerator CR_OwlbertEnter(bool didPass)
    {
        yield return new WaitUntil(() =>
        {
            return this.characterOccurance.CurrentCharacter != null;
        });

        this.characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigFalling");

        // Waited long enough to fall and get up
        yield return new WaitForSeconds(0.5f);

        this.characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigLanding");
        SetOwlbertEmotion(didPass);
    }
}
