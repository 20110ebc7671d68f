/*
 * Runs one level of a word-spelling tile game. StartLevel resets the per-level state, adds a rules
 * referee for the level's mode, creates the character power, builds the grid and subscribes to
 * touch events. Presses and pans find the tile under the finger and pass it to StartWord and
 * AddToWord, which grow a path of adjacent tiles and send the running letters, score and
 * multiplier to listeners through UpdateLetterTray. Lifting the finger calls FinishWord, which
 * validates the word, scores topic words and handles bombs, then CR_UseTiles removes the tiles and
 * reports the score. EndLevel and EarlyEndLevel unsubscribe from input and open the end-of-level
 * modals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class GameMode : MonoBehaviour
{
    /// <summary>
    /// Invoked when the in game letter tray needs to be updated.
    /// </summary>
    /// <param name="word">The word; typed out by the player so far.</param>
    /// <param name="score">The score the player has typed so far.</param>
    /// <param name="bonusScore">The bonus score the player has typed so far.</param>
    /// <param name="multiplier">The multiplier the player has typed so far.</param>
    /// <param name="isValidWord"></param>
    public delegate void UpdateLetterTrayDelegate(string word, int score, int bonusScore, int multiplier, bool isValidWord);
    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers does nothing
    /// instead of throwing a null reference; the same holds for the events below.
    /// </summary>
    public static event UpdateLetterTrayDelegate UpdateLetterTray = delegate { };
    /// <summary>
    /// Invoked when a valid word is spelled in game.
    /// </summary>
    /// <param name="wordScore"></param>
    public delegate void ValidWordDelegate(int wordScore);
    /// <summary>
    /// Raised once per accepted word from CR_UseTiles, with the word's combined score.
    /// </summary>
    public static event ValidWordDelegate UpdateScore = delegate { };
    /// <summary>
    /// Invoked when a level is started via the StartLevel() method.
    /// </summary>
    /// <param name="level">The level that was started.</param>
    public delegate void LevelDelegate(Level level);
    public static event LevelDelegate OnLevelStarted = delegate { };
    /// <summary>
    /// Invoked when a level is passed via the EndLevel() method.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="score"></param>
    public delegate void LevelCompleteDelegate(Level level, int score);
    public static event LevelCompleteDelegate OnLevelPassed = delegate { };
    /// <summary>
    /// Raised by EndLevel on a loss and by EarlyEndLevel.
    /// </summary>
    public static event LevelCompleteDelegate OnLevelFailed = delegate { };

    [Header("References")]
    [SerializeField] private GridManager grid;
    [SerializeField] private PowerUpManager powerUpManager;
    [SerializeField] private HangmanHelper hangmanHelper;
    [SerializeField] private GameObject inGameObjects;
    [SerializeField] private MeshRenderer inGameBG;

    [Header("Sounds")]
    [SerializeField] private TileSoundHelper tileSoundHelper;
    [SerializeField] private MivoNor.Audio.SoundHelper levelCompleteSound;
    [SerializeField] private MivoNor.Audio.SoundHelper outOfMovesSound;

    /// <summary>
    /// Per-level rules component added to this GameObject in StartLevel; it decides score wins and
    /// supplies the end-of-level bonus.
    /// </summary>
    private Referee referee;

    /// <summary>
    /// Instance of the saved character's power prefab, parented to this transform and replaced on
    /// each StartLevel.
    /// </summary>
    private Power power;

    /// <summary>
    /// Last tile of the current path. AddToWord measures adjacency from it and steps back through
    /// its previousTile link. It is null when no word is in progress.
    /// </summary>
    private Tile selectedTile;
    /// <summary>
    /// Tiles of the current word in spelling order; index i is compared with CurrentHint[i] when
    /// checking whether the player follows the hint.
    /// </summary>
    private List<Tile> selectedTiles = new List<Tile>();
    private List<Tile> specialTiles = new List<Tile>();
    /// <summary>
    /// Letters of the current path, upper-cased as they are added, so topic and dictionary lookups
    /// lower-case it first.
    /// </summary>
    private string currentWord;
    private int currentWordScore;
    private int bonusScore;
    /// <summary>
    /// Starts at 1 for each word; see AddScoreFromTile for how tile multipliers combine.
    /// </summary>
    private int currentMultiplier;
    private string longestWord;
    private string highestScoringWord;
    private int highestWordScore;
    private int totalWordCount;
    private int highestMultiplier;
    /// <summary>
    /// Every accepted word this level, handed to DictionaryManager.AddWordCounts in EndLevel.
    /// </summary>
    private List<string> wordSpelled;
    /// <summary>
    /// Passed to the level-over modal together with the best-word statistics.
    /// </summary>
    private Dictionary<string, bool> completedTopicWords = new Dictionary<string, bool>();
    private bool usedExtraMoves = false;

    /// <summary>
    /// Set while a pan gesture is in progress, so CR_CheckPressComplete leaves finishing the word
    /// to OnPanComplete.
    /// </summary>
    private bool isPanning = false;

    [Header("Settings")]
    [SerializeField] private int minWordLength = 3;
    /// <summary>
    /// Words with at least this many tiles create or detonate a bomb, unless the SmallBombs power
    /// supplies its own length.
    /// </summary>
    [SerializeField] private int bombTileSpawnLength = 5;
    /// <summary>
    /// Extra delay that CR_EarlyEndLevel adds when a fire or bomb tile ends the level.
    /// </summary>
    [SerializeField] private float levelCompleteModalTime = 3f;
    /// <summary>
    /// Seconds CR_UseTiles waits after UseTile before collapsing the grid.
    /// </summary>
    [SerializeField] private float vanishAnimationTime = 0.1f;
    [SerializeField] private int bonusMovesConstant = 100;
    [SerializeField] private int bonusTimeConstant = 100;
    [SerializeField] private int bonusTurnsMultiplier = 20;
    [SerializeField] private int bonusTimeMultiplier = 20;
    /// <summary>
    /// A topic word adds this value times its length to the bonus score; for example 10 per letter
    /// on a 5-letter word adds 50.
    /// </summary>
    [SerializeField] private int topicWordPerLetterScore = 10;
    [SerializeField] private int brilliantWordScoreThreshold = 25;
    [SerializeField] private int eggcellentWordScoreThreshold = 50;
    /// <summary>
    /// A probability between 0 and 1, exposed through TopicWordHintChance.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float topicWordHintChance = 0.75f;

    public Referee Referee { get { return referee; } }

    public Power Power { get { return power; } }

    /// <summary>
    /// Reports NONE until the first StartLevel has added a referee.
    /// </summary>
    public LevelMode Mode { get { return referee == null ? LevelMode.NONE : referee.Mode; } }

    public List<Tile> SpecialTiles { get { return specialTiles; } set { specialTiles = value; } }

    public TileSoundHelper TileSoundHelper { get { return tileSoundHelper; } }

    public HangmanHelper HangmanHelper { get { return hangmanHelper; } }

    public GameObject InGameObjects { get { return inGameObjects; } }

    public GameObject InGameBGGO { get { return inGameBG.gameObject; } }

    /// <summary>
    /// True from the first touch of a word until FinishWord runs, including for rejected or
    /// too-short words.
    /// </summary>
    public bool IsSpellingWord { get; private set; }

    public bool UsedExtraMoves { get { return usedExtraMoves; } }

    /// <summary>
    /// Counts the per-level dictionary, which StartLevel replaces with an empty one.
    /// </summary>
    public int TopicWordsSpelled { get { return completedTopicWords.Count; } }

    public List<Tile> SelectedTiles { get { return selectedTiles; } }

    public int TotalWordCount { get { return totalWordCount; } }

    public int BonusMovesConstant { get { return bonusMovesConstant; } }

    public int BonusTimeConstant { get { return bonusTimeConstant; } }

    public int BonusTurnsMultiplier { get { return bonusTurnsMultiplier; } }

    public int BonusTimeMultiplier { get { return bonusTimeMultiplier; } }

    public int MinWordLength { get { return minWordLength; } }

    public int BombTileSpawnLength { get { return bombTileSpawnLength; } }

    public int BrilliantWordScoreThreshold { get { return brilliantWordScoreThreshold; } }

    public int EggcellentWordScoreThreshold { get { return eggcellentWordScoreThreshold; } }

    public float TopicWordHintChance { get { return topicWordHintChance; } }

    public float VanishAnimationTime { get { return vanishAnimationTime; } }

    /// <summary>
    /// Each call adds the four touch handlers again with +=, so ExitGame, which removes them, has
    /// to run between levels; otherwise every gesture would be handled twice.
    /// </summary>
    public void StartLevel(Level level)
    {
        SaveableSingleton<CharacterManager>.Instance.InitCharacter();
        inGameObjects.SetActive(true);
        InGameBGGO.SetActive(true);
        // The background quad shows the texture of the level's topic.
        inGameBG.material.mainTexture = level.Topic.TopicBackground;

        selectedTile = null;
        selectedTiles = new List<Tile>();
        specialTiles = new List<Tile>();
        wordSpelled = new List<string>();
        // New collections are created instead of calling Clear, so a list handed out earlier
        // through SpecialTiles or SelectedTiles keeps its old contents.
        completedTopicWords = new Dictionary<string, bool>();

        // Kill referee if not null.
        if (referee != null)
        {
            // Unity defers Destroy until the end of the frame, so the old referee still exists for
            // a short time next to the new one added below.
            Destroy(referee);
        }

        // Add new referee based upon current game mode.
        switch (level.Mode)
        {
            // Each listed LevelMode maps to one referee component added to this GameObject; the
            // referee is then set up by Init further down, before the in-game screen opens.
            case LevelMode.ScoreAttack:
                referee = gameObject.AddComponent<MoveCountReferee>();
                break;
            case LevelMode.TimeTrial:
                referee = gameObject.AddComponent<TimedReferee>();
                break;
            case LevelMode.Hangman:
                referee = gameObject.AddComponent<HangmanReferee>();
                break;
            case LevelMode.TileBlast:
                referee = gameObject.AddComponent<TileCountReferee>();
                break;
            case LevelMode.WordLength:
                referee = gameObject.AddComponent<WordLengthReferee>();
                break;
            case LevelMode.BuddyTiles:
                referee = gameObject.AddComponent<BuddyTileReferee>();
                break;
            default:
                break;
        }


        // Generate character power relevant to this level.
        if (power != null)
        {
            Destroy(power.gameObject);
        }
        // The power comes from the prefab of the character saved in CharacterManager and is
        // created as a child of this transform.
        power = Instantiate(SaveableSingleton<CharacterManager>.Instance.SavedCharacterGO.GetComponent<Character>().CharacterPowerPrefab, transform).GetComponent<Power>();

        // Init level with referee.
        referee.Init(level);
        // Open the in-game screen
        UIManager.Instance.InGameScreen.OpenSelf();
        // Init power-ups relative to this level.
        powerUpManager.InitInGame();

        currentWord = string.Empty;
        currentWordScore = 0;
        currentMultiplier = 1;
        bonusScore = 0;
        longestWord = string.Empty;
        highestScoringWord = string.Empty;
        highestWordScore = 0;
        totalWordCount = 0;
        usedExtraMoves = false;
        // The touch handlers below check IsInteractable, so presses and pans are ignored until it
        // is set to true again.
        GridManager.Instance.IsInteractable = false;
        // Shows an empty tray with a score of zero and a multiplier of 1.
        UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, false);

        TouchKitManager.OnLongPress += OnPress;
        TouchKitManager.OnPressComplete += OnPressComplete;
        TouchKitManager.OnPan += OnPan;
        TouchKitManager.OnPanComplete += OnPanComplete;

        SaveableSingleton<WordManager>.Instance.ResetLetterWeighting();

        // The grid is built in three steps: shuffled tile indexes from the level's size and tile
        // configuration, then the tiles, then a collapse.
        grid.BuildShuffledIndexes(level.GetGridSizeValue(), level.GetTileConfiguration());
        grid.BuildGrid();
        grid.CollapseGrid(true, false);

        // Listeners get OnLevelStarted only after the grid exists.
        OnLevelStarted(level);

        UIManager.Instance.PowerUpHelper.InitButtons();
    }

    /// <summary>
    /// Only a power of type StartOfGame is used here; other power types are left untouched.
    /// </summary>
    public void InitStartOfGamePower()
    {
        if (power.PowerType == PowerType.StartOfGame)
            power.UsePower();
    }

    public void SetActivePowerState()
    {
        // The first argument is true only for FinalHint and HammerPower, with the second taken
        // from CanActivelyUse; every other power passes false and false.
        if (power.PowerType == PowerType.FinalHint || power.PowerType == PowerType.HammerPower)
            UIManager.Instance.InGameScreen.SetCharacterPowerButtonState(true, power.CanActivelyUse());
        else
            UIManager.Instance.InGameScreen.SetCharacterPowerButtonState(false, false);
    }

    /// <summary>
    /// Check if the word is a topic word and return the base form of the word if it exists.
    /// </summary>
    /// <param name="current"></param>
    /// <returns></returns>
    private string CheckTopicWord(string current)
    {
        //If the current topic word is not empty, early out
        if (!string.IsNullOrEmpty(current))
        {
            // FinishWord passes in its own match against the current level's topic, so a non-empty
            // value is returned as it is.
            return current;
        }
        //With the topic words power, words of any unlocked topic count as topic words
        if (power.PowerType == PowerType.TopicWords)
        {
            // Only the TopicWords power widens the search. Topics are scanned from the first one
            // up to the topic of the highest unlocked level, testing the word and then its base
            // form. The first hit is added to that topic's CompletedTopicWords and returned.
            List<Topic> topics = SaveableSingleton<LevelManager>.Instance.Topics;
            // The loop's <= makes this index inclusive: if the highest unlocked level's topic sits
            // at index 2, topics 0, 1 and 2 are searched. An index of -1 skips the loop and null
            // is returned.
            int lastTopicIndex = topics.IndexOf(SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.Topic);
            for (int i = 0; i <= lastTopicIndex; i++)
            {
                // currentWord is upper case, so both lookups lower-case it to match the topic word
                // lists.
                if (topics[i].AllTopicWords.Contains(currentWord.ToLower()))
                {
                    if (!topics[i].CompletedTopicWords.Contains(currentWord.ToLower()))
                    {
                        topics[i].CompletedTopicWords.Add(currentWord.ToLower());
                    }
                    return currentWord.ToLower();
                }

                // The base form is tried before the next topic's exact match, so a base-form hit
                // in an earlier topic wins over an exact hit in a later one.
                string baseForm = DictionaryManager.Instance.TryFindBaseForm(currentWord.ToLower());
                if (topics[i].AllTopicWords.Contains(baseForm))
                {
                    if (!topics[i].CompletedTopicWords.Contains(baseForm))
                    {
                        topics[i].CompletedTopicWords.Add(baseForm);
                    }
                    return baseForm;
                }
            }
            //Neither the word nor its base form is a topic word of an unlocked topic
            return null;
        }
        return null;
    }

    /// <summary>
    /// Stops input, lets the referee run its own exit, stops any hint and marks the game as no
    /// longer in progress. EndLevel and EarlyEndLevel both call this first, so no gesture can
    /// change the board while the end screens run.
    /// </summary>
    public void ExitGame()
    {
        UnsubscribeFromTouchKit();

        if (referee != null)
        {
            referee.ExitGame();
        }


        if (powerUpManager != null)
        {
            powerUpManager.StopHint();
        }

        SaveableSingleton<GameManager>.Instance.IsInGame = false;
        UIManager.Instance.InGameScreen.MoveOwl(true);
    }

    public void EarlyEndLevel(TileType type, int score)
    {
        ExitGame();
        // The score is used as given; unlike EndLevel, no referee bonus is added. Analytics and
        // OnLevelFailed fire at once, while the coroutine delays the level-over modal.
        StartCoroutine(CR_EarlyEndLevel(type, score));
        AnalyticsManager.Instance.LogLevelComplete(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber, score, false);
        OnLevelFailed(SaveableSingleton<GameManager>.Instance.CurrentLevel, score);
    }

    /// <summary>
    /// Method that completes all necessary procedures relative to game completion and passes the player to the level over modal (No other modals).
    /// </summary>
    /// <param name="didWin"></param>
    public void EndLevel(bool didWin, int score, float moves = 0)
    {
        ExitGame();
        // The referee's bonus is added before anything reads the score, so the unlock,
        // leaderboard, events and analytics all see the total. For example 420 points with a 60
        // bonus records 480.
        score += referee.GetTotalBonus();
        if (didWin)
        {
            SaveableSingleton<GameManager>.Instance.UpdateGameModeAchievement();
            // A new level unlocks only when the highest unlocked level is finished; replaying an
            // earlier level unlocks nothing.
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel == SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel)
            {
                SaveableSingleton<LevelManager>.Instance.UnlockNextLevel(false);
            }
            SaveableSingleton<LevelManager>.Instance.CompleteLevel(moves, score);
            StartCoroutine(CR_CompleteLevel(score));

            // The leaderboard score is sent only for players logged in to Facebook.
            if (FacebookManager.Instance.IsLoggedIn)
            {
                PlayfabManager.Instance.SetLevelLeaderboardScore(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber, score);
            }

            OnLevelPassed(SaveableSingleton<GameManager>.Instance.CurrentLevel, score);
        }
        else
        {
            // A time-trial loss shows the times-up modal for three seconds before the level-over
            // modal; other modes go straight to it.
            if (Mode == LevelMode.TimeTrial)
            {
                ShowTimesUpModal();
            }
            else
            {
                inGameObjects.SetActive(false);
                UIManager.Instance.InGameScreen.CloseSelf();
                UIManager.Instance.LevelOverModal.FailLevel(highestScoringWord, highestWordScore, longestWord, completedTopicWords);
            }
            OnLevelFailed(SaveableSingleton<GameManager>.Instance.CurrentLevel, score);
        }
        // Runs for wins and losses alike.
        DictionaryManager.Instance.AddWordCounts(wordSpelled);
        AnalyticsManager.Instance.LogLevelComplete(SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber, score, didWin);
    }

    private void ShowTimesUpModal()
    {
        StartCoroutine(CR_ShowTimesUpModal());
    }

    private IEnumerator<WaitForSeconds> CR_ShowTimesUpModal()
    {
        UIManager.Instance.TimesUpModal.OpenSelf(true);
        yield return new WaitForSeconds(3f);
        UIManager.Instance.TimesUpModal.CloseSelf();
        // Same teardown as the other fail paths, run only after the fixed 3-second modal.
        inGameObjects.SetActive(false);
        UIManager.Instance.InGameScreen.CloseSelf();
        UIManager.Instance.LevelOverModal.FailLevel(highestScoringWord, highestWordScore, longestWord, completedTopicWords);
    }

    /// <summary>
    /// The flag is set as soon as the out-of-moves modal is shown and stays set until the next
    /// StartLevel.
    /// </summary>
    public void ShowOutOfMovesModal()
    {
        usedExtraMoves = true;
        UIManager.Instance.InGameScreen.MoveOwl(true);
        UIManager.Instance.OutOfMovesModal.Show();
        outOfMovesSound.Play();
    }

    /// <summary>
    /// Waits 1 second, then another levelCompleteModalTime for fire or bomb endings. With the
    /// default of 3 that is 4 seconds; any other tile type gets only the 1 second.
    /// </summary>
    private IEnumerator<WaitForSeconds> CR_EarlyEndLevel(TileType type, int score)
    {
        yield return new WaitForSeconds(1f);
        if (type == TileType.Fire)
        {
            yield return new WaitForSeconds(levelCompleteModalTime);
        }
        else if (type == TileType.Bomb)
        {
            yield return new WaitForSeconds(levelCompleteModalTime);
        }

        inGameObjects.SetActive(false);
        UIManager.Instance.InGameScreen.CloseSelf();
        UIManager.Instance.LevelOverModal.FailLevel(highestScoringWord, highestWordScore, longestWord, completedTopicWords);
    }

    /// <summary>
    /// Method used only for call at the end of a victory sequence.
    /// </summary>
    /// <returns></returns>
    private IEnumerator CR_CompleteLevel(int score)
    {
        // The ad decision is made before the fixed waits and the bonus animation, so
        // CacheAllInterstitial runs that long before PassLevel receives the same flag.
        levelCompleteSound.Play();

        // All three must hold: a Random.value roll (0 to 1) at or below the forced-interstitial
        // chance, ads not removed, and the highest unlocked level strictly above the minimum. For
        // example, a chance of 0.3 with a roll of 0.25 qualifies, and a minimum of 10 needs level
        // 11 or higher.
        bool showAd = Random.value <= SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.ChanceOfForcedInterstitial
            && !SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.AreAdsRemoved
            && SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber >
            SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.MinLevelForForcedInterstitials;

        if (showAd)
        {
            SaveableSingleton<AppAdvisory.Ads.AdsManager>.Instance.CacheAllInterstitial();
        }

        yield return new WaitForSeconds(1f);
        UIManager.Instance.VictoryModal.Show();
        // The exit button stays non-interactive for the rest of the victory sequence.
        UIManager.Instance.InGameScreen.ToggleExitButtonInteractivity(false);
        // Waits for the in-game screen's bonus-score animation, which is given the referee.
        yield return StartCoroutine(UIManager.Instance.InGameScreen.CR_ShowBonusScore(referee));
        yield return new WaitForSeconds(1f);
        inGameObjects.SetActive(false);
        UIManager.Instance.VictoryModal.Hide();
        UIManager.Instance.InGameScreen.CloseSelf();
        UIManager.Instance.LevelOverModal.PassLevel(score, highestScoringWord, highestWordScore, longestWord, completedTopicWords, showAd);
    }

    /// <summary>
    /// Entry point for touching a tile. If a path already exists the tile is treated as the next
    /// step; otherwise it becomes the first letter. While a hint is shown, starting on a tile that
    /// is not a hint tile, or is not the hint's first tile, pauses the hint.
    /// </summary>
    public void StartWord(Tile tile)
    {
        IsSpellingWord = true;
        // Every touch restarts the idle-hint timer.
        powerUpManager.ResetIdleHint();
        if (selectedTiles.Count > 0)
        {
            AddToWord(tile);
        }
        else
        {
            SelectTile(tile);
            if (powerUpManager.IsShowingHint)
            {
                if (!tile.IsHint)
                {
                    powerUpManager.PauseHint();
                }

                if (powerUpManager.CurrentHint[0] != tile)
                {
                    powerUpManager.PauseHint();
                }
            }
        }
    }

    /// <summary>
    /// Extends the path only to an unselected tile among the 8 cells around selectedTile. Moving
    /// back onto the tile just before it removes the last letter instead. Touching any other tile
    /// already in the path, or the same tile again, changes nothing.
    /// </summary>
    public void AddToWord(Tile nextTile)
    {
        IsSpellingWord = true;
        // Repeated pan events over the current tile land here and change nothing.
        if (selectedTile == null || nextTile == selectedTile)
        {
            return;
        }

        if (!selectedTiles.Contains(nextTile))
        {
            Tile previousTile = selectedTile;
            // Adjacency includes diagonals. From row 3, column 3, any tile in rows 2 to 4 and
            // columns 2 to 4 qualifies, while a tile in row 5 does not.
            if (nextTile.Row >= selectedTile.Row - 1 && nextTile.Row <= selectedTile.Row + 1 && nextTile.Column >= selectedTile.Column - 1 && nextTile.Column <= selectedTile.Column + 1)
            {
                if (powerUpManager.IsShowingHint)
                {
                    if (!nextTile.IsHint)
                    {
                        powerUpManager.PauseHint();
                    }

                    // The new tile follows the hint only if it is the hint tile at the position it
                    // will take; a path longer than the hint also pauses it. For example, with
                    // three tiles selected, the fourth must equal CurrentHint[3].
                    if (powerUpManager.CurrentHint.Count > selectedTiles.Count)
                    {
                        if (powerUpManager.CurrentHint[selectedTiles.Count] != nextTile)
                        {
                            powerUpManager.PauseHint();
                        }
                    }
                    else
                    {
                        powerUpManager.PauseHint();
                    }
                }

                // The direction is rounded per axis, so a diagonal step of about (0.71, 0.71)
                // becomes (1, 1) and a horizontal step stays (1, 0).
                Vector3 dir = (nextTile.gameObject.transform.position - selectedTile.gameObject.transform.position).normalized;
                dir.x = Mathf.RoundToInt(dir.x);
                dir.y = Mathf.RoundToInt(dir.y);

                // The arrow on the tile being left points toward the new tile.
                selectedTile.EnableArrow(dir, false);

                SelectTile(nextTile);

                // Stores the back link used to undo this step; SelectTile has already made
                // nextTile the selectedTile.
                selectedTile.previousTile = previousTile;
            }
        }
        else if (nextTile == selectedTile.previousTile)
        {

            // Only the tile right before the path's end undoes a step, so the path shrinks one
            // letter at a time.
            selectedTile.Select(false);
            selectedTiles.Remove(selectedTile);
            if (powerUpManager.IsShowingHint)
            {
                // The hint resumes only when every remaining tile is a hint tile.
                bool isAllHints = true;
                foreach (Tile tile in selectedTiles)
                {
                    if (!tile.IsHint)
                    {
                        isAllHints = false;
                    }
                }
                if (isAllHints)
                    powerUpManager.ResumeHint();
            }
            // Removing one character works because SelectTile appends exactly one letter per tile.
            currentWord = currentWord.Substring(0, currentWord.Length - 1);
            // Removes the score of the tile being deselected while selectedTile still points at
            // it; the following lines then step back.
            RemoveScoreFromTile(selectedTile);
            Tile deselectedTile = selectedTile;
            selectedTile = selectedTile.previousTile;
            if (powerUpManager.IsShowingHint && !powerUpManager.IsHintPaused)
            {
                // If the new end of the path belongs to an active, unpaused hint, it gets its hint
                // arrow back.
                foreach (Tile tile in powerUpManager.CurrentHint)
                {
                    if (tile == selectedTile)
                        tile.RevertToHintArrow();
                }
            }
            // A non-hint tile loses its outgoing arrow, since it is now the end of the path.
            if (!selectedTile.IsHint)
            {
                selectedTile.DisableArrow();
            }
            // Clears the link so the tile carries no old back pointer into a later word.
            deselectedTile.previousTile = null;
            tileSoundHelper.OnTileDeselected(currentWord.Length);
        }
    }

    /// <summary>
    /// Makes the tile the end of the path, appends its letter in upper case, and adds its score and
    /// its place in selectedTiles through AddScoreFromTile with selectTile set to true.
    /// </summary>
    private void SelectTile(Tile tile)
    {
        selectedTile = tile;
        currentWord += selectedTile.LetterChar.ToString().ToUpper();
        AddScoreFromTile(selectedTile, true);
        tileSoundHelper.OnTileSelected(currentWord.Length);
        SaveableSingleton<HapticManager>.Instance.Trigger(HapticType.ImpactLight);
    }

    /// <summary>
    /// Primed tiles add neither score nor multiplier. The first tile with a multiplier replaces the
    /// starting 1, never going below 1, and later ones add to it. For example, tile multipliers 0,
    /// 2 and 3 give 1, then 2, then 2 + 3 = 5.
    /// </summary>
    public void AddScoreFromTile(Tile tile, bool selectTile)
    {
        if (!tile.IsPrimed)
        {
            currentWordScore += tile.GetScore();
            currentMultiplier = currentMultiplier == 1 ? Mathf.Max(1, tile.GetMultiplier()) : currentMultiplier + tile.GetMultiplier();
        }

        // With selectTile false, only the score and the tray are updated and the path is left as
        // it is.
        if (selectTile)
        {
            selectedTile.Select(true);
            selectedTiles.Add(selectedTile);
        }

        // The length bonus is worked out again from the whole word each time, not added up letter
        // by letter.
        UpdateBonusScore();

        UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, false);
    }

    /// <summary>
    /// Reverses AddScoreFromTile with floors of 0 for the score and 1 for the multiplier. For
    /// example, removing a tile worth 4 with multiplier 2 from a score of 9 and multiplier 5 leaves
    /// 5 and 3; from a multiplier of 2 it leaves 1.
    /// </summary>
    public void RemoveScoreFromTile(Tile tile)
    {
        if (!tile.IsPrimed)
        {
            currentWordScore = Mathf.Max(currentWordScore - tile.GetScore(), 0);
            currentMultiplier = Mathf.Max(1, currentMultiplier - tile.GetMultiplier());
        }
        UpdateBonusScore();
        UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, false);
    }

    /// <summary>
    /// Used to force tutorial compliance to guide players deeper into the game.
    /// </summary>
    /// <param name="currentWord"></param>
    /// <returns></returns>
    private bool ShouldTutorialOverride(string currentWord)
    {
        // Returns true when a running tutorial expects a set word at its current step and the
        // lower-cased spelled word differs; FinishWord then rejects the word. A matching word
        // moves the tutorial to its next step and returns false. A disabled tutorial, or a level
        // with no listed step, returns false.
        if (!SaveableSingleton<TutorialManager>.Instance.IsTutorialDisabled)
        {
            // Check first level tutorial step.
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == 1)
            {
                // Each tutorial is tied to one level: level 1, then the configured levels for
                // topic words, word length and character powers. A step not listed in a block
                // falls through to the later checks.
                if (SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step3)
                {
                    // Entries 0, 1 and 2 of the word list belong to steps 3, 4 and 6 in turn.
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[0])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step4)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[1])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.FirstLevelStep == TutorialFirstLevel.Step6)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.FirstLevelWords[2])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextFirstScreenStep();
                    }
                    return false;
                }
            }
            // Check to see if the player is in the middle of a tutorial on "topic words".
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.TopicsWordsLevelID)
            {
                if (SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step2)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.TopicWords[0])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step3)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.TopicWords[1])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.TopicWordsStep == TutorialTopicWords.Step4)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.TopicWords[2])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextTopicWordsStep();
                    }
                    return false;
                }
            }
            // Check to see if the player is in the middle of a tutorial on "word length".
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.WordLengthLevelID)
            {
                if (SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step2)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[0])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextWordLengthStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step3)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[1])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextWordLengthStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.WordLengthStep == TutorialWordLength.Step4)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.WordLengthLevelWords[2])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextWordLengthStep();
                    }
                    return false;
                }
            }
            // Check to see if the player is in the middle of a tutorial on "character powers".
            if (SaveableSingleton<GameManager>.Instance.CurrentLevel.LevelNumber == SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelID)
            {
                // The character-power tutorial uses four words, one for each of steps 1 to 4.
                if (SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step1)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[0])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step2)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[1])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step3)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[2])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
                    }
                    return false;
                }
                else if (SaveableSingleton<TutorialManager>.Instance.CharacterPowerStep == TutorialCharacterPowers.Step4)
                {
                    if (currentWord.ToLower() != SaveableSingleton<TutorialManager>.Instance.CharacterPowerLevelWords[3])
                    {
                        return true;
                    }
                    else
                    {
                        SaveableSingleton<TutorialManager>.Instance.NextCharacterPowerStep();
                    }
                    return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Procedure to take place after finishing a word.
    /// </summary>
    public void FinishWord()
    {
        // There are three outcomes: an empty path returns at once, a path shorter than
        // minWordLength is cleared without a sound of rejection, and a longer one is accepted or
        // rejected. Accepted words go through topic scoring, bomb handling, statistics and
        // CR_UseTiles, which resets the running word later; rejected ones invalidate their tiles
        // and reset at once.
        IsSpellingWord = false;
        if (string.IsNullOrEmpty(currentWord))
        {
            return;
        }

        if (currentWord.Length >= minWordLength)
        {
            Level currentLevel = SaveableSingleton<GameManager>.Instance.CurrentLevel;

            // This is evaluated before the dictionary check and always runs, so a matching
            // tutorial word moves the tutorial on even if IsValidWord then rejects it.
            bool isTutorialOverride = ShouldTutorialOverride(currentWord);
            if (SaveableSingleton<WordManager>.Instance.IsValidWord(currentWord) && !isTutorialOverride)
            {
                totalWordCount++;
                wordSpelled.Add(currentWord);
                SaveableSingleton<GameManager>.Instance.UpdateWordLengthAchievement(currentWord.Length);
                string topicWord = string.Empty;

                // The word is matched against the current level's topic first, as typed and then
                // in its base form; a hit makes CheckTopicWord return it without a wider search.
                if (currentLevel.Topic.AllTopicWords.Contains(currentWord.ToLower()))
                {
                    topicWord = currentWord.ToLower();
                }
                else
                {
                    string baseForm = DictionaryManager.Instance.TryFindBaseForm(currentWord.ToLower());
                    if (currentLevel.Topic.AllTopicWords.Contains(baseForm))
                    {
                        topicWord = baseForm;
                    }
                }

                // Validate whether this is a topic word (Allows for topic words swapping)
                topicWord = CheckTopicWord(topicWord);


                // Check to see if current word is a topic word. If so, place the string into a new variable to update after word usage. Also award per letter points for spelling topic words.
                if (string.IsNullOrEmpty(topicWord))
                {
                    // A non-topic word shows its combined score on the tiles. A topic word first
                    // adds its per-letter bonus to bonusScore, so every later combined score
                    // includes it, in CR_UseTiles and CheckHighestScore too.
                    int wordScore = GetCombinedScore(currentWordScore, currentMultiplier, bonusScore);
                    grid.ShowScoreOnTile(selectedTiles, wordScore);
                    tileSoundHelper.OnWordValidated(wordScore);
                }
                else
                {
                    // For example, a value of 10 per letter on a 5-letter word adds 50 to
                    // bonusScore.
                    int topicWordScore = topicWordPerLetterScore * currentWord.Length;
                    bonusScore += topicWordScore;
                    UIManager.Instance.InGameScreen.TopicWordBonus(GetCombinedScore(currentWordScore, currentMultiplier, bonusScore));

                    // Only words of this level's topic are recorded here; words found in other
                    // topics were recorded by CheckTopicWord.
                    if (currentLevel.Topic.AllTopicWords.Contains(topicWord) && !currentLevel.Topic.CompletedTopicWords.Contains(topicWord))
                    {
                        currentLevel.Topic.CompletedTopicWords.Add(topicWord);
                    }

                    if (power.PowerType == PowerType.TopicWords)
                        power.UsePower();

                    tileSoundHelper.OnTopicWordValidated();
                }

                Tile bombTile = null;

                // With the default of 5, a five-tile word reaches the threshold and a four-tile
                // word does not.
                int bombSpawnLength = power.PowerType == PowerType.SmallBombs ? (power as BombPower).BombSpawnLength : bombTileSpawnLength;

                if (selectedTiles.Count >= bombSpawnLength)
                {
                    // The last tile of the word is the bomb candidate; it goes to CR_UseTiles as
                    // dontUse, so it is not consumed with the rest.
                    bombTile = selectedTiles[selectedTiles.Count - 1];
                    // If the last tile is not already a bomb, it is removed from the list of every
                    // bomb tile in the word and then turned into a bomb by the grid. If it is
                    // already a bomb, it explodes instead.
                    if (selectedTile.SpecialEffect == null ||
                        (selectedTile.SpecialEffect != null && selectedTile.SpecialEffect.Type != TileType.Bomb))
                    {
                        foreach (Tile next in selectedTiles)
                        {
                            if (next.SpecialEffect != null && next.SpecialEffect.Type == TileType.Bomb)
                            {
                                (next.SpecialEffect as BombTile).RemoveTileFromList(selectedTiles.Last());
                            }
                        }
                        grid.AddBombTile(selectedTiles);
                        bombTile.FireUsedEvent();

                        tileSoundHelper.OnBombCreated();
                    }
                    else if (selectedTile.SpecialEffect != null && selectedTile.SpecialEffect.Type == TileType.Bomb)
                    {
                        (selectedTile.SpecialEffect as BombTile).BombExplode(true);
                        // The explosion size is the SmallBombs power's tile size; otherwise it is
                        // the word's tile count.
                        int explodeValue = SaveableSingleton<GameManager>.Instance.Game.Power.PowerType == PowerType.SmallBombs ? (power as BombPower).BombTileSize : selectedTiles.Count;
                        (selectedTile.SpecialEffect as BombTile).UpdateStreakLength(explodeValue);
                    }
                    else
                    {
                        bombTile = null;
                    }
                    bombTile.Select(false);
                }

                UIManager.Instance.InGameScreen.DisableTopicWordHint();

                // A Unity coroutine runs at once up to its first wait, so the statistics below
                // still read the word, score and multiplier, which the coroutine resets only after
                // two later waits.
                StartCoroutine(CR_UseTiles(bombTile));

                // Only a strictly longer word replaces the stored one, so the first of equally
                // long words is kept.
                if (currentWord.Length > longestWord.Length)
                {
                    longestWord = currentWord;
                }

                CheckHighestScore();

                // The word of the day counts once; HasSpelledWOTD blocks repeats.
                if (currentWord.ToLower() == SaveableSingleton<WordManager>.Instance.WordOfTheDay.ToLower() && !SaveableSingleton<WordManager>.Instance.HasSpelledWOTD)
                {
                    SaveableSingleton<WordManager>.Instance.WOTDSpelled();
                    UIManager.Instance.WordOfTheDayModal.OpenSuccess();
                }

                // An accepted word removes every hint mark from the grid and stops the hint.
                if (powerUpManager.IsShowingHint)
                {
                    foreach (Tile tile in grid.AllTiles)
                    {
                        if (tile.IsHint)
                        {
                            tile.RemoveHint();
                            tile.Select(false);
                        }
                    }
                }

                powerUpManager.StopHint();
            }
            else
            {
                // A rejected word resets the running totals; its tiles go through Tile.Invalidate
                // instead of ClearSelectedTiles.
                currentWord = string.Empty;
                bonusScore = 0;
                currentWordScore = 0;
                currentMultiplier = 1;
                foreach (Tile tile in selectedTiles)
                {
                    tile.Invalidate();
                }
                if (powerUpManager.IsShowingHint)
                    powerUpManager.ResumeHint();
                selectedTiles.Clear();
                selectedTile = null;
                UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, false);
                tileSoundHelper.OnWordInvalidated();
            }
        }
        else
        {
            // A too-short path is cleared through ClearSelectedTiles, resumes a paused hint and
            // plays the deselect sound for a word length of 0.
            currentWord = string.Empty;
            bonusScore = 0;
            currentWordScore = 0;
            currentMultiplier = 1;
            ClearSelectedTiles();
            UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, false);
            if (powerUpManager.IsShowingHint)
                powerUpManager.ResumeHint();
            powerUpManager.ResetIdleHint();
            tileSoundHelper.OnTileDeselected(currentWord.Length);
        }
    }

    /// <summary>
    /// Deselects every tile in the path but keeps the arrows on hint tiles so the hint stays
    /// visible, then empties the path.
    /// </summary>
    public void ClearSelectedTiles()
    {
        foreach (Tile tile in selectedTiles)
        {
            if (!tile.IsHint)
            {
                tile.DisableArrow();
            }
            tile.Select(false);
        }
        selectedTiles.Clear();
        selectedTile = null;
    }

    /// <summary>
    /// Uses up the word's tiles in timed stages. The referee is asked about a score win first, with
    /// the combined score. On a win, power-ups are switched off and special-tile upkeep is skipped;
    /// otherwise streak and lightning tiles outside the word turn back to normal, and fire tiles
    /// update after the collapse. Power-ups are turned back on only when there was no win.
    /// </summary>
    private IEnumerator<WaitForSeconds> CR_UseTiles(Tile dontUse)
    {

        bool scoreWin = referee.ScoreWin(GetCombinedScore(currentWordScore, currentMultiplier, bonusScore));

        SaveableSingleton<GameManager>.Instance.UpdateMultiplierAchievement(currentMultiplier);

        for (int i = 0; i < selectedTiles.Count; i++)
        {
            if (selectedTiles[i].SpecialEffect != null)
            {
                if (selectedTiles[i].SpecialEffect.Type == TileType.DoubleWord)
                {
                    SaveableSingleton<GameManager>.Instance.UpdateDoubleWordAchievement();
                }
                else if (selectedTiles[i].SpecialEffect.Type == TileType.TripleWord)
                {
                    SaveableSingleton<GameManager>.Instance.UpdateTripleWordAchievement();
                }
            }
        }

        if (!scoreWin)
        {
            UpdateSpecialTiles();
        }
        else
        {
            SaveableSingleton<GameManager>.Instance.PowerUpManager.SetPowerupState(false);
        }
        foreach (Tile tile in selectedTiles)
        {
            if (tile != dontUse) // Added to prevent bomb tile explosion from being used.
            {
                tile.UseTile();
            }
        }

        // With the default of 0.1 seconds, the tiles' vanish animation plays before the path is
        // cleared and the grid collapses.
        yield return new WaitForSeconds(vanishAnimationTime);
        selectedTiles.Clear();
        selectedTile = null;
        // The grid collapses twice with different flags; the fire-tile update and the score report
        // fall between the two collapses.
        grid.CollapseGrid(false, true);
        if (!scoreWin)
        {
            UpdateFireTiles();
        }
        yield return new WaitForSeconds(0.2f);
        // The score event uses the totals from before the reset below; the tray call passes true,
        // so it shows the word as valid.
        UpdateScore(GetCombinedScore(currentWordScore, currentMultiplier, bonusScore));
        UpdateLetterTray(currentWord, currentWordScore, bonusScore, currentMultiplier, true);
        currentWord = string.Empty;
        bonusScore = 0;
        currentWordScore = 0;
        currentMultiplier = 1;
        grid.CollapseGrid(false, false);

        // The bomb tile kept out of UseTile is unprimed only after the second collapse.
        if (dontUse != null)
            dontUse.IsPrimed = false;

        yield return new WaitForSeconds(0.2f);

        if (!scoreWin)
        {
            SaveableSingleton<GameManager>.Instance.PowerUpManager.SetPowerupState(true);
        }
    }

    /// <summary>
    /// Replaces bonusScore with the length bonus of the whole current word. A topic bonus added
    /// later in FinishWord is kept, because no letters are added after it.
    /// </summary>
    private void UpdateBonusScore()
    {
        bonusScore = GameManager.GetLengthBonusScore(currentWord);
    }

    /// <summary>
    /// Only a strictly higher combined score replaces the record, so a tie keeps the earlier word.
    /// </summary>
    private void CheckHighestScore()
    {
        int combinedScore = GetCombinedScore(currentWordScore, currentMultiplier, bonusScore);
        if (combinedScore > highestWordScore)
        {
            highestWordScore = combinedScore;
            highestScoringWord = currentWord;
        }
    }

    /// <summary>
    /// Only the tile scores are multiplied; the bonus is added afterwards. For example, a tile
    /// score of 12 with multiplier 3 and bonus 5 gives 41.
    /// </summary>
    public static int GetCombinedScore(int currentScore, int multiplier, int bonusScore)
    {
        return (currentScore * multiplier) + bonusScore;
    }

    /// <summary>
    /// Walks backward so Remove does not shift entries not yet visited. Tiles used in the word are
    /// left alone. Others without an effect leave the list, and streak or lightning effects turn
    /// back to Normal, so those effects last only until an accepted word that does not use them.
    /// </summary>
    private void UpdateSpecialTiles()
    {
        for (int i = specialTiles.Count - 1; i >= 0; i--)
        {
            Tile next = specialTiles[i];
            if (!selectedTiles.Contains(next))
            {
                if (next.SpecialEffect == null)
                {
                    specialTiles.Remove(next);
                }
                else
                {
                    if (next.SpecialEffect.Type == TileType.Streak ||
                        next.SpecialEffect.Type == TileType.Lightning)
                    {
                        next.UpdateTileType(TileType.Normal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fire tiles advance only in ScoreAttack levels, once per accepted word that is not a score
    /// win, through CR_UseTiles.
    /// </summary>
    public void UpdateFireTiles()
    {
        if (Mode == LevelMode.ScoreAttack)
        {
            for (int i = specialTiles.Count - 1; i >= 0; i--)
            {
                Tile next = specialTiles[i];
                if (next.SpecialEffect.Type == TileType.Fire)
                {
                    next.SpecialEffect.Update();
                }
            }
        }
    }

    /// <summary>
    /// Long-press handler. It does nothing while a modal is open, while input is disabled or while
    /// a word is in progress. Otherwise the tile under the finger goes to the tile swap, the hammer
    /// power or StartWord, in that order of priority.
    /// </summary>
    private void OnPress(Vector2 pressLocation)
    {
        if (!UIManager.Instance.ScreenManager.HasModalOpen && GridManager.Instance.IsInteractable)
        {
            // Using the camera's distance to z = 0 as depth maps the screen point onto that plane;
            // for a camera at z = -10 the depth is 10. OverlapPoint then uses only x and y.
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(pressLocation.x, pressLocation.y, -Camera.main.transform.position.z));
            Collider2D hit = Physics2D.OverlapPoint(worldPoint);

            if (hit != null && selectedTile == null)
            {
                Tile tile = hit.GetComponent<Tile>();

                if (tile != null)
                {
                    if (SaveableSingleton<GameManager>.Instance.PowerUpManager.IsSwappingTiles)
                    {
                        SaveableSingleton<GameManager>.Instance.PowerUpManager.AddToSwapTiles(tile);
                    }
                    else if (SaveableSingleton<GameManager>.Instance.IsHammerPowerActive)
                    {
                        (SaveableSingleton<GameManager>.Instance.Game.Power as HammerPower).ChangeToHammerTile(tile);
                    }
                    else
                    {
                        StartWord(tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Besides modals and interactivity, swap and hammer modes are excluded, so lifting the finger
    /// after a power tap never finishes a word.
    /// </summary>
    private void OnPressComplete()
    {
        if (!UIManager.Instance.ScreenManager.HasModalOpen
            && GridManager.Instance.IsInteractable
            && !SaveableSingleton<GameManager>.Instance.PowerUpManager.IsSwappingTiles
            && !SaveableSingleton<GameManager>.Instance.IsHammerPowerActive
        )
        {
            StartCoroutine(CR_CheckPressComplete());
        }
    }

    /// <summary>
    /// Waits for two end-of-frame points before deciding, which gives OnPan time to set isPanning.
    /// During a pan, OnPanComplete finishes the word instead, and an empty path is skipped.
    /// </summary>
    private IEnumerator<WaitForEndOfFrame> CR_CheckPressComplete()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (!isPanning)
        {
            if (selectedTiles.Count != 0)
            {
                FinishWord();
            }
        }
    }

    /// <summary>
    /// Starts a word on the first tile crossed when none is in progress, and passes every later
    /// tile under the finger to AddToWord, which checks adjacency and stepping back.
    /// </summary>
    private void OnPan(TKPanRecognizer pan)
    {
        if (!UIManager.Instance.ScreenManager.HasModalOpen
            && GridManager.Instance.IsInteractable
            && !SaveableSingleton<GameManager>.Instance.PowerUpManager.IsSwappingTiles
            && !SaveableSingleton<GameManager>.Instance.IsHammerPowerActive
        )
        {
            isPanning = true;
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(new Vector3(pan.endPoint.x, pan.endPoint.y, -Camera.main.transform.position.z));
            Collider2D hit = Physics2D.OverlapPoint(worldPoint);

            if (hit != null && selectedTile == null)
            {
                Tile tile = hit.GetComponent<Tile>();

                if (tile != null)
                {
                    StartWord(tile);
                }
            }
            else if (hit != null && selectedTile != null)
            {
                Tile tile = hit.GetComponent<Tile>();

                if (tile != null)
                {
                    AddToWord(tile);
                }
            }
        }
    }

    /// <summary>
    /// Clears isPanning and finishes the word, under the same conditions as the pan handler.
    /// </summary>
    private void OnPanComplete(TKPanRecognizer pan)
    {
        if (!UIManager.Instance.ScreenManager.HasModalOpen
            && GridManager.Instance.IsInteractable
            && !SaveableSingleton<GameManager>.Instance.PowerUpManager.IsSwappingTiles
            && !SaveableSingleton<GameManager>.Instance.IsHammerPowerActive
        )
        {
            isPanning = false;
            FinishWord();
        }
    }

    /// <summary>
    /// Removing a handler that is not subscribed does nothing, so a second call has no effect.
    /// </summary>
    public void UnsubscribeFromTouchKit()
    {
        TouchKitManager.OnLongPress -= OnPress;
        TouchKitManager.OnPressComplete -= OnPressComplete;
        TouchKitManager.OnPan -= OnPan;
        TouchKitManager.OnPanComplete -= OnPanComplete;
    }
}
