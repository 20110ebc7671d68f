/*
 * Holds one player's session state for the word game: the running level, coins, lifetime stats
 * that feed achievements, and the battery saver setting. Letter scores and sprites are looked up
 * by the letter's position in chars, and word scores combine the tile scores, tile multipliers and
 * a length bonus. Each achievement method updates a counter and passes the new running value to
 * AchievementManager. Save and Load persist every stat as strings under short keys. Passing null
 * to Load is treated as a first run: all stats reset to zero and the per-word counts in the
 * dictionary database are cleared once it is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Utils;

/// <summary>
/// One entry per letter; letterData is indexed by a letter's position in chars, so entry i must
/// describe chars[i] (entry 0 is 'A', entry 25 is 'Z').
/// </summary>
[Serializable]
public class TileLetterData 
{
    /// <summary>
    /// Also used as an index into scoreSprites by GetLetterScoreSprite, so it must be below that
    /// list's count.
    /// </summary>
    public int score;
    public Sprite letterSprite;
}

/// <summary>
/// Manages the entire crossword game session.
/// </summary>
public class GameManager : SaveableSingleton<GameManager>
{
    // MEMBERS

    [Header("References")]
    [SerializeField] private GameMode   game;
    [SerializeField] private PowerUpManager powerUpManager;

    [Header("Tile Settings")]
    [SerializeField] private List<TileLetterData> letterData;
    /// <summary>
    /// Indexed by letter score rather than by letter, so a letter scoring 3 shows scoreSprites[3].
    /// </summary>
    [SerializeField] private List<Sprite> scoreSprites;

    public delegate void CoinsChangedDelegate(int oldCoins, int newCoins);
    /// <summary>
    /// Starts with an empty handler so that AddCoins can raise it even when nothing has subscribed.
    /// </summary>
    public static event CoinsChangedDelegate OnCoinsChanged = (a, b) => { };

    [Header("Game Settings")]
    [SerializeField] private int fireTileTime = 10;

    /// <summary>
    /// Stays null until InitLevel runs, and UpdateGameModeAchievement reads its Mode, so that
    /// method needs a level to have been started first.
    /// </summary>
    private Level currentLevel = null;

    private int coinCount;
    private string longestWord;
    private string highestScoringWord;
    private int highestWordScore;

    private int tileBlastGames;
    private int scoreAttackGames;
    private int wordLengthGames;
    private int hangmanGames;
    private int timedGames;
    private int buddyTileGames;

    private int highestMultiplier;
    private int longWordCount;
    private int veryLongWordCount;
    private int doubleWordsUsed;
    private int tripleWordsUsed;
    private int bombTilesExploded;
    private int buddyTilesMatched;
    private bool batterySaver;

    private List<string> allWords;
    private bool isInGame;
    private bool isHammerPowerActive;

    // PROPERTIES

    public GameMode Game
    {
        get { return this.game; }
    }

    public PowerUpManager PowerUpManager
    {
        get { return this.powerUpManager; }
    }

    public Level CurrentLevel 
    {
        get { return this.currentLevel; }
    }

    /// <summary>
    /// The order of this array maps each letter to its index in letterData, for example 'C' to 2;
    /// only these 26 uppercase characters can be found.
    /// </summary>
    public static char[] chars =
    {  
         'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
    };

    public int Coins
    {
        get { return this.coinCount; }
    }

    public string LongestWord
    {
        get { return this.longestWord; }
        set { this.longestWord = value; }
    }

    public string HighestScoringWord
    {
        get { return this.highestScoringWord; }
        set { this.highestScoringWord = value; }
    }

    public int HighestWordScore
    {
        get { return this.highestWordScore; }
        set { this.highestWordScore = value; }
    }

    /// <summary>
    /// The setter only stores the flag and leaves the frame rate unchanged; SetBatterySave is what
    /// switches between 30 and 60.
    /// </summary>
    public bool BatterySaver
    {
        set { this.batterySaver = value; }
        get { return this.batterySaver; }
    }

    public int FireTileTime
    {
        get { return this.fireTileTime; }
    }

    public bool IsInGame
    {
        get { return this.isInGame; }
        set { this.isInGame = value; }
    }

    public bool IsHammerPowerActive
    {
        get { return this.isHammerPowerActive; }
        set { this.isHammerPowerActive = value; }
    }

    // METHODS

    /// <summary>
    /// Initializes the game manager.
    /// </summary>
    protected override void Init() 
    {
        // Load later calls SetBatterySave, which sets this again to 30 or 60 depending on the
        // saved setting.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        this.isInGame = false;

        Input.multiTouchEnabled = false;
    }

    /// <summary>
    /// Setup and start the desired level.
    /// </summary>
    public void InitLevel(Level level)
    {
        // Stored before StartLevel so that CurrentLevel already returns the new level while
        // StartLevel runs.
        this.currentLevel = level;

        this.game.StartLevel(level);
    }

    /// <summary>
    /// Add coins to the user, and update the save system.
    /// </summary>
    public void AddCoins(int coinDelta)
    {
        this.coinCount += coinDelta;

        // The old value is recovered from the new total. For example, with 100 coins and a delta
        // of -30, listeners get (100, 70). Nothing keeps the total from going below zero.
        OnCoinsChanged(this.coinCount - coinDelta, this.coinCount);
    }

    /// <summary>
    /// Returns the tile Scrabble score of the specified uppercase letter.
    /// </summary>
    public int GetLetterScore(char c)
    {
        // Any character outside chars, such as a lowercase letter, gives -1, and indexing the list
        // with -1 throws ArgumentOutOfRangeException.
        int idx = Array.IndexOf(chars, c);
        return this.letterData[idx].score;
    }

    /// <summary>
    /// Returns the corresponding star sprite of the specified uppercase letter.
    /// </summary>
    public Sprite GetLetterScoreSprite(char c)
    {
        // returns corresponding star sprite of tile
        int idx = this.GetLetterScore(c);
        // The letter's score, not its position in chars, picks the sprite.
        return this.scoreSprites[idx];
    }

    /// <summary>
    /// Returns the sprite containing the corresponding uppercase character.
    /// </summary>
    public Sprite GetLetterSprite(char c)
    {
        int idx = Array.IndexOf(chars, c);
        return this.letterData[idx].letterSprite;
    }

    /// <summary>
    /// Returns the score of a word, including letter scores, multipliers, and length bonus.
    /// </summary>
    public int GetWordScore(List<Tile> tiles)
    {
        int score = 0;
        int multiplier = 0;
        int lengthBonus = 0;

        if (tiles != null)
        {
            foreach (Tile t in tiles)
            {
                score += t.GetScore();
                // Multipliers are added, not multiplied: two tiles that each return 2 give 4.
                multiplier += t.GetMultiplier();
            }

            // catching if the multiplier is 0 or messing up
            multiplier = Mathf.Max(1, multiplier);
            lengthBonus = GameManager.GetLengthBonusScore(tiles.Count);

            return (score + lengthBonus) * multiplier;
        }

        // A null list scores 0. An empty list also works out to 0 through the branch above: (0 +
        // 0) * 1.
        return 0;
    }

    /// <summary>
    /// Returns the length bonus for a word.
    /// </summary>
    public static int GetLengthBonusScore(string word) { return GameManager.GetLengthBonusScore(word.Length); }

    /// <summary>
    /// Returns the length bonus for a word length.
    /// </summary>
    public static int GetLengthBonusScore(int wordLength)
    {
        // Bonus by length: 4 or fewer letters get 0, 5 get 5, 6 get 10, 7 get 15, 8 get 20, and 9
        // or more get 25.
        if (wordLength > 8) 
        { 
            return 25; 
        }
        else if (wordLength == 8)
        {
            return 20;
        }
        else if (wordLength == 7)
        {
            return 15;
        }
        else if (wordLength == 6)
        {
            return 10;
        }
        else if (wordLength == 5)
        {
            return 5;
        }

        return 0;
    }

    /// <summary>
    /// Updates the total times a particular type of game has been played.
    /// </summary>
    public void UpdateGameModeAchievement()
    {
        // Each case adds one to that mode's play count and reports the new total as achievement
        // progress. Modes without a case change nothing, because there is no default.
        switch (this.currentLevel.Mode)
        {
            case LevelMode.BuddyTiles:
                this.buddyTileGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PBT", this.buddyTileGames);
                break;
            case LevelMode.Hangman:
                this.hangmanGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PH", this.hangmanGames);
                break;
            case LevelMode.ScoreAttack:
                this.scoreAttackGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PSA", this.scoreAttackGames);
                break;
            case LevelMode.TileBlast:
                this.tileBlastGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PTB", this.tileBlastGames);
                break;

            case LevelMode.TimeTrial:
                this.timedGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PT", this.timedGames);
                break;
            case LevelMode.WordLength:
                this.wordLengthGames++;
                AchievementManager.Instance.UpdateAchievementProgressByID("PWL", this.wordLengthGames);
                break;
        }
    }

    /// <summary>
    /// Updates the highest used multiplier.
    /// </summary>
    public void UpdateMultiplierAchievement(int multiplier)
    {
        // Reports only when a new record is set, so this progress is the largest multiplier seen,
        // not a count.
        if (multiplier > this.highestMultiplier)
        {
            this.highestMultiplier = multiplier;
            AchievementManager.Instance.UpdateAchievementProgressByID("M", this.highestMultiplier);
        }
    }

    /// <summary>
    /// Updates the total long words spelled.
    /// </summary>
    public void UpdateWordLengthAchievement(int wordLength)
    {
        // These are two separate checks, so a word of 9 or more letters adds to both counters. A
        // 10-letter word increments both VLW and LW.
        if (wordLength >= 9)
        {
            this.veryLongWordCount++;
            AchievementManager.Instance.UpdateAchievementProgressByID("VLW", this.veryLongWordCount);
        }

        if (wordLength >= 5)
        {
            this.longWordCount++;
            AchievementManager.Instance.UpdateAchievementProgressByID("LW", this.longWordCount);
        }
    }

    /// <summary>
    /// Updates total tiles exploded via bombs.
    /// </summary>
    public void UpdateBombAchievement(int tilesExploded)
    {
        // Adds the number of tiles from this explosion rather than one, so progress is the total
        // of tiles destroyed.
        this.bombTilesExploded += tilesExploded;
        AchievementManager.Instance.UpdateAchievementProgressByID("ET", this.bombTilesExploded);
    }

    /// <summary>
    /// Updates total double word power ups used.
    /// </summary>
    public void UpdateDoubleWordAchievement()
    {
        this.doubleWordsUsed++;
        AchievementManager.Instance.UpdateAchievementProgressByID("UDW", this.doubleWordsUsed);
    }

    /// <summary>
    /// Updates total triple word power ups used.
    /// </summary>
    public void UpdateTripleWordAchievement()
    {
        this.tripleWordsUsed++;
        AchievementManager.Instance.UpdateAchievementProgressByID("UTW", this.tripleWordsUsed);
    }

    /// <summary>
    /// Updates total buddy tiles matched.
    /// </summary>
    public void UpdateBuddyTilesAchievement() 
    {
        this.buddyTilesMatched++;
        AchievementManager.Instance.UpdateAchievementProgressByID("MBT", this.buddyTilesMatched);
    }

    // Save System Stuff

    public override Dictionary<string, string> Save()
    {
        // Load reads these same keys, so renaming a key here loses the value already saved under
        // the old name.
        Dictionary<string, string> data = new Dictionary<string, string>();

        data.Add("CC", this.coinCount.ToString());
        data.Add("LW", this.longestWord);
        data.Add("HSW", this.highestScoringWord);
        data.Add("HWS", this.highestWordScore.ToString());

        data.Add("TBG", this.tileBlastGames.ToString());
        data.Add("SAG", this.scoreAttackGames.ToString());
        data.Add("WLG", this.wordLengthGames.ToString());
        data.Add("HG", this.hangmanGames.ToString());
        data.Add("TG", this.timedGames.ToString());
        data.Add("BTG", this.buddyTileGames.ToString());

        data.Add("HM", this.highestMultiplier.ToString());
        data.Add("LWC", this.longWordCount.ToString());
        data.Add("VLWC", this.veryLongWordCount.ToString());

        data.Add("DWU", this.doubleWordsUsed.ToString());
        data.Add("TWU", this.tripleWordsUsed.ToString());
        data.Add("BTE", this.bombTilesExploded.ToString());
        data.Add("BTM", this.buddyTilesMatched.ToString());

        // bool.ToString writes "True" or "False", which Convert.ToBoolean in Load reads back.
        data.Add("BS", this.batterySaver.ToString());

        return data;
    }

    public override void Load(Dictionary<string, string> data)
    {
        // Null means there is no saved data: every stat is reset, and the database word counts are
        // cleared so they match the zeroed stats.
        if (data == null)
        {
            this.coinCount = 0;
            this.longestWord = string.Empty;
            this.highestScoringWord = string.Empty;
            this.highestWordScore = 0;

            this.tileBlastGames = 0;
            this.scoreAttackGames = 0;
            this.wordLengthGames = 0;
            this.hangmanGames = 0;
            this.timedGames = 0;
            this.buddyTileGames = 0;

            this.highestMultiplier = 0;
            this.longWordCount = 0;
            this.veryLongWordCount = 0;
            this.batterySaver = false;
            this.doubleWordsUsed = 0;
            this.tripleWordsUsed = 0;
            this.bombTilesExploded = 0;
            this.buddyTilesMatched = 0;

            // Runs as a coroutine because the dictionary database may not be open yet when Load is
            // called.
            this.StartCoroutine(this.CR_FirstLoad());
            this.SetBatterySave(this.batterySaver);
            
            return;
        }

        // Each key is optional. A missing key leaves the field at its current value, except BS,
        // which falls back to false. A non-numeric value makes Convert.ToInt32 throw
        // FormatException.
        if (data.ContainsKey("CC"))
        {
            this.coinCount = Convert.ToInt32(data["CC"]);
        }
        if (data.ContainsKey("LW"))
        {
            this.longestWord = Convert.ToString(data["LW"]);
        }
        if (data.ContainsKey("HSW"))
        {
            this.highestScoringWord = Convert.ToString(data["HSW"]);
        }
        if (data.ContainsKey("HWS"))
        {
            this.highestWordScore = Convert.ToInt32(data["HWS"]);
        }

        if (data.ContainsKey("TBG"))
        {
            this.tileBlastGames = Convert.ToInt32(data["TBG"]);
        }
        if (data.ContainsKey("SAG"))
        {
            this.scoreAttackGames = Convert.ToInt32(data["SAG"]);
        }
        if (data.ContainsKey("WLG"))
        {
            this.wordLengthGames = Convert.ToInt32(data["WLG"]);
        }
        if (data.ContainsKey("HG"))
        {
            this.hangmanGames = Convert.ToInt32(data["HG"]);
        }
        if (data.ContainsKey("TG"))
        {
            this.timedGames = Convert.ToInt32(data["TG"]);
        }
        if (data.ContainsKey("BTG"))
        {
            this.buddyTileGames = Convert.ToInt32(data["BTG"]);
        }

        if (data.ContainsKey("HM"))
        {
            this.highestMultiplier = Convert.ToInt32(data["HM"]);
        }
        if (data.ContainsKey("LWC"))
        {
            this.longWordCount = Convert.ToInt32(data["LWC"]);
        }
        if (data.ContainsKey("VLWC"))
        {
            this.veryLongWordCount = Convert.ToInt32(data["VLWC"]);
        }
        if (data.ContainsKey("DWU"))
        {
            this.doubleWordsUsed = Convert.ToInt32(data["DWU"]);
        }
        if (data.ContainsKey("TWU"))
        {
            this.tripleWordsUsed = Convert.ToInt32(data["TWU"]);
        }
        if (data.ContainsKey("BTE"))
        {
            this.bombTilesExploded = Convert.ToInt32(data["BTE"]);
        }
        if (data.ContainsKey("BTM"))
        {
            this.buddyTilesMatched = Convert.ToInt32(data["BTM"]);
        }
        if (data.ContainsKey("BS"))
        {
            this.batterySaver = Convert.ToBoolean(data["BS"]);
        }
        else 
        {
            this.batterySaver = false;
        }

        // Applies the loaded setting to the frame rate, which the field assignment alone does not
        // do.
        this.SetBatterySave(this.batterySaver);
    }

    private System.Collections.IEnumerator CR_FirstLoad()
    {
        // Waits for the singleton to exist before reading IsReady on it; IsReady turns true once
        // the connection object has been assigned.
        yield return new WaitWhile(() => DictionaryManager.Instance == null);
        yield return new WaitUntil(() => DictionaryManager.Instance.IsReady);

        // ClearCountData does not check the connection itself, so the waits above are what keep it
        // from running before the database is open.
        DictionaryManager.Instance.ClearCountData();
    }

    /// <summary>
    /// Reduce the likelihood of the app crashing on low-end devices
    /// </summary>
    public void SetBatterySave(bool isOn)
    {
        // Halves the frame rate target from 60 to 30 while the setting is on.
        Application.targetFrameRate = isOn ? 30 : 60;

        // Stored as well so that Save writes the current setting under BS.
        this.batterySaver = isOn;
    }
}
