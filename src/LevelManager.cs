/*
 * Builds the game's ordered level list from topic configuration assets, tracks how far the player
 * has progressed, and saves or restores that progress as string key/value pairs. Init turns each
 * topic's level data into Level objects numbered from 1 in list order, so a level's number is
 * always one more than its index in levels, which the unlocking, starting and loading code all
 * rely on. Load either seeds a fresh game by unlocking level 1 or restores each level, topic, the
 * highest unlocked level and the rate flag from saved keys; Save writes the same keys back.
 * UnlockNextLevel and CompleteLevel are the progress entry points, and they notify the level
 * select screen, achievements, analytics and leaderboards as progress changes.
 */
using System.Collections.Generic;
using System.Linq;
using MivoNor.Utils;
using PaperPlaneTools;
using UnityEngine;

public class LevelManager : SaveableSingleton<LevelManager>
{
    [Header("Settings")]
    [SerializeField]
    List<TopicData> topicData;
    [Space(10)]
    [SerializeField]
    List<int> appRatingPromptLevels;
    [SerializeField]
    List<int> facebookLoginPromptLevels;
    [Space(10)]
    [SerializeField]
    Sprite scoreAttackIcon;
    [SerializeField]
    Sprite tileBlastIcon;
    [SerializeField]
    Sprite hangmanIcon;
    [SerializeField]
    Sprite timeTrialIcon;
    [SerializeField]
    Sprite wordLength4Icon;
    [SerializeField]
    Sprite wordLength5Icon;
    [SerializeField]
    Sprite wordLength6Icon;
    [SerializeField]
    Sprite wordLength7Icon;
    [SerializeField]
    Sprite wordLength8Icon;
    [SerializeField]
    Sprite wordLength9Icon;
    [SerializeField]
    Sprite wordLength12Icon;
    [SerializeField]
    Sprite wordLength16Icon;
    [SerializeField]
    Sprite wordLength25Icon;
    [SerializeField]
    Sprite buddyTileIcon;

    List<Topic> topics;
    List<Level> levels;

    /// <summary>
    /// Frontier of progress: the most recent level reached by completing or skipping, and the level
    /// that UnlockNextLevel advances from.
    /// </summary>
    Level highestUnlockedLevel;

    /// <summary>
    /// Set only by Load when there is no saved data, so that Start runs its first-run setup once.
    /// </summary>
    bool isFirstLoad = false;
    /// <summary>
    /// Persisted under the "rate" key and checked by ShouldShowRateUs; it defaults to true for new
    /// or older saves.
    /// </summary>
    bool showRateModal = true;

    const string LEVEL_DATA_KEY = "levelData";

    public LevelManager() { }
    #region Properties
    public List<Topic> Topics
    {
        get => topics;
        set => topics = value;
    }

    public List<Level> Levels => levels;

    public Level HighestUnlockedLevel => highestUnlockedLevel;

    public bool ShowRateModal { get => showRateModal; set => showRateModal = value; }
    #endregion

    /// <summary>
    /// Numbers are taken from levelCount at creation and only advance when a level is accepted. For
    /// example, two topics with 3 and 2 levels produce numbers 1 to 5 at indices 0 to 4. A level
    /// that Contains treats as already present is logged and dropped, and it does not use up a
    /// number.
    /// </summary>
    protected override void Init()
    {
        topics = new List<Topic>();
        levels = new List<Level>();
        int levelCount = 1;

        foreach (TopicData data in topicData)
        {
            Topic topic = new Topic(data);

            foreach (LevelData levelData in data.Levels)
            {
                Level level = new Level(topic, levelData, levelCount);

                if (!levels.Contains(level))
                {
                    levels.Add(level);
                    levelCount++;
                }
                else
                {
                    Debug.Log("duplicate " + levelData.name + " in " + data.name);
                }
            }
            topics.Add(topic);
        }
    }

    /// <summary>
    /// On a fresh game, clears the rating statistics and reports the starting level to the "LP"
    /// achievement. It reads highestUnlockedLevel, so Load must already have set it.
    /// </summary>
    protected void Start()
    {
        if (isFirstLoad)
        {
            RateBox.Instance.ClearStatistics();
            AchievementManager.Instance.UpdateAchievementProgressByID("LP", highestUnlockedLevel.LevelNumber);
            isFirstLoad = false;
        }
    }

    /// <summary>
    /// Level ids are 1-based level numbers, so id 1 maps to levels[0].
    /// </summary>
    public void StartFirstLevel()
    {
        if (levels.Count > 0)
            StartLevel(1);
    }

    public void StartLevel(int id)
    {
        GameManager.Instance.InitLevel(levels[id - 1]);
        AnalyticsManager.Instance.LogLevelStart(id);
    }

    /// <summary>
    /// Marks the current frontier level as skipped or completed, then moves the frontier to the
    /// next level. The move happens only if both the level list and the level select screen hold a
    /// level after it. Because levels[n] is level n + 1, levels[LevelNumber] is the next level:
    /// from level 5 this picks index 5, which is level 6.
    /// </summary>
    public void UnlockNextLevel(bool didSkip)
    {
        if (didSkip)
        {
            highestUnlockedLevel.IsSkipped = true;
            // A skip counts as a unique completion for analytics; CompleteLevel checks IsSkipped
            // so the same level is not logged twice.
            AnalyticsManager.Instance.LogUniqueLevelComplete(highestUnlockedLevel.LevelNumber);
        }
        else
        {
            highestUnlockedLevel.IsComplete = true;
        }

        if (levels.Count > highestUnlockedLevel.LevelNumber && UIManager.Instance.LevelSelectScreen.LevelCount > highestUnlockedLevel.LevelNumber)
        {
            highestUnlockedLevel = levels[highestUnlockedLevel.LevelNumber];

            // Only a level that was still locked raises the new-level, new-topic and leaderboard
            // updates, so reaching an already unlocked level again stays quiet.
            if (highestUnlockedLevel.IsLocked)
            {
                highestUnlockedLevel.Unlock();

                UIManager.Instance.LevelSelectScreen.HasUnlockedNewLevel = true;

                // A level that is the first entry of any topic means a new topic has opened.
                List<LevelData> firstLevels = topics.Select(t => t.Levels.First()).ToList();

                if (firstLevels.Contains(highestUnlockedLevel.Data))
                {
                    UIManager.Instance.LevelSelectScreen.HasUnlockedNewTopic = true;
                }

                if (FacebookManager.Instance.IsLoggedIn)
                    PlayfabManager.Instance.SetLeaderboardValue("LevelProgress", highestUnlockedLevel.LevelNumber, false, null);
            }
        }
        else
        {
            // At the end of the list, the game counts as finished only when every level is
            // complete or skipped.
            bool allComplete = true;

            foreach (Level level in levels)
            {
                if (!level.IsComplete && !level.IsSkipped)
                {
                    allComplete = false;
                    break;
                }
            }

            if (allComplete)
            {
                UIManager.Instance.LevelSelectScreen.CompleteGame();
            }
        }

        // Runs whether or not the frontier moved, so at the last level it looks up characters for
        // the unchanged level number.
        Character unlockedCharacter = CharacterManager.Instance.Characters.Find(c => c.LevelUnlocked == highestUnlockedLevel.LevelNumber);

        if (unlockedCharacter != null)
        {
            UIManager.Instance.LevelSelectScreen.SetNewUnlockedCharacter(unlockedCharacter);
        }

        AchievementManager.Instance.UpdateAchievementProgressByID("LP", highestUnlockedLevel.LevelNumber);
    }

    /// <summary>
    /// Records a win for the level GameManager is currently playing. Stars and high score only ever
    /// rise, so replaying worse keeps the best results.
    /// </summary>
    public void CompleteLevel(float movesRemaining, int score)
    {
        Level currentLevel = GameManager.Instance.CurrentLevel;

        currentLevel.IsComplete = true;

        int starCount = currentLevel.GetStarCount(score);

        //Keep the highest number of stars achieved
        if (starCount > currentLevel.StarsAchieved)
        {
            currentLevel.StarsAchieved = starCount;
        }

        // A high score of zero serves as the sign of a first completion. Levels that were skipped
        // earlier have already been logged by UnlockNextLevel.
        if (currentLevel.HighScore == 0 && !currentLevel.IsSkipped)
        {
            AnalyticsManager.Instance.LogUniqueLevelComplete(currentLevel.LevelNumber);
        }

        if (score > currentLevel.HighScore)
            currentLevel.HighScore = score;

        AnalyticsManager.Instance.LogLevelCompleteStats(GameManager.Instance.CurrentLevel.LevelNumber, movesRemaining, starCount);
    }

    public void SkipLevel()
    {
        UnlockNextLevel(true);
    }

    /// <summary>
    /// Shows the prompt only at a configured level, when the player has not rated yet, and while
    /// the rate flag is still on.
    /// </summary>
    public bool ShouldShowRateUs()
    {
        return appRatingPromptLevels.Contains(highestUnlockedLevel.LevelNumber) && !RateBox.Instance.Statistics.DialogIsRated && showRateModal;
    }

    public bool ShouldShowFacebookPrompt()
    {
        return facebookLoginPromptLevels.Contains(highestUnlockedLevel.LevelNumber) && !FacebookManager.Instance.IsLoggedIn;
    }
    /// <summary>
    /// Sums stars per topic and reports them as "AS-" plus the topic index, for example "AS-2".
    /// Topic 0 is not reported. The running index starts after topic 0's levels and steps through
    /// levels in topic order. For example, with 10 levels in topic 0, topic 1 starts at levels[10].
    /// </summary>
    public void UpdateTopicsAchievement()
    {
        int index = topics[0].Levels.Count;

        for (int i = 1; i < topics.Count; ++i)
        {
            int starCount = 0;

            for (int j = 0; j < topics[i].Levels.Count; ++j)
            {
                starCount += levels[index].StarsAchieved;

                ++index;
            }

            AchievementManager.Instance.UpdateAchievementProgressByID(string.Format("{0}{1}", "AS-", i), starCount);
        }
    }

    /// <summary>
    /// Maps a mode to its configured sprite. For word-length levels it uses the target length, and
    /// any length without its own icon falls back to the 4-letter icon. A mode not listed returns
    /// null.
    /// </summary>
    public Sprite GetIconForMode(LevelMode mode, int wordLength = 0)
    {
        switch (mode)
        {
            case LevelMode.ScoreAttack:
                return scoreAttackIcon;
            case LevelMode.TimeTrial:
                return timeTrialIcon;
            case LevelMode.Hangman:
                return hangmanIcon;
            case LevelMode.TileBlast:
                return tileBlastIcon;
            case LevelMode.WordLength:
                {
                    switch (wordLength)
                    {
                        case 4:
                            {
                                return wordLength4Icon;

                            }
                        case 5:
                            {
                                return wordLength5Icon;

                            }
                        case 6:
                            {
                                return wordLength6Icon;

                            }
                        case 7:
                            {
                                return wordLength7Icon;
                            }
                        case 8:
                            {
                                return wordLength8Icon;
                            }
                        case 9:
                            {
                                return wordLength9Icon;
                            }
                        case 12:
                            {
                                return wordLength12Icon;
                            }
                        case 16:
                            {
                                return wordLength16Icon;
                            }
                        case 25:
                            {
                                return wordLength25Icon;
                            }
                    }

                    return wordLength4Icon;
                }
            case LevelMode.BuddyTiles:
                return buddyTileIcon;
        }

        return null;
    }
    /// <summary>
    /// Builds the same mapping as GetIconForMode, but as a rich-text sprite tag naming an icon in a
    /// sprite asset. It also falls back to the 4+ icon for unlisted lengths, and it returns an
    /// empty string for unlisted modes.
    /// </summary>
    public string GetFontIconForMode(LevelMode mode, int wordLength = 0)
    {
        switch (mode)
        {
            case LevelMode.ScoreAttack:
                return string.Format("<sprite name=\"{0}\">", "Icon - Trophy");
            case LevelMode.TimeTrial:
                return string.Format("<sprite name=\"{0}\">", "Icon - Clock");
            case LevelMode.Hangman:
                return string.Format("<sprite name=\"{0}\">", "Icon - Hangman");
            case LevelMode.TileBlast:
                return string.Format("<sprite name=\"{0}\">", "Icon - Tile Blast");
            case LevelMode.WordLength:
                {
                    switch (wordLength)
                    {
                        case 4:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 4+");

                            }
                        case 5:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 5+");

                            }
                        case 6:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 6+");

                            }
                        case 7:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 7+");
                            }
                        case 8:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 8+");
                            }
                        case 9:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 9+");
                            }
                        case 12:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 12+");
                            }
                        case 16:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 16+");
                            }
                        case 25:
                            {
                                return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 25");
                            }
                    }

                    return string.Format("<sprite name=\"{0}\">", "Icon - WordLength 4+");
                }
            case LevelMode.BuddyTiles:
                return string.Format("<sprite name=\"{0}\">", "Icon - Buddy");
        }

        return string.Empty;
    }

    /// <summary>
    /// Combines the mode's icon tag, a space, and the mode's enum name after SplitCamelCase,
    /// upper-cased, for display text.
    /// </summary>
    public string GetFormattedLevelMode(Level level)
    {
        return string.Format("{0} {1}", GetFontIconForMode(level.Mode, level.TargetWordLength), level.Mode.ToString().SplitCamelCase().ToUpper());
    }

    #region Saving/Loading
    /// <summary>
    /// A null dictionary means no save exists: the levels are built and only level 1 is unlocked.
    /// Otherwise each level and topic is restored from its key if present. That branch does not
    /// call Init, so levels and topics must already exist when it runs.
    /// </summary>
    public override void Load(Dictionary<string, string> data)
    {
        if (data == null)
        {
            isFirstLoad = true;

            Init();

            if (levels.Count > 0)
            {
                levels[0].Unlock();
                highestUnlockedLevel = levels[0];
                showRateModal = true;
            }
        }
        else
        {
            for (int i = 0; i < levels.Count; i++)
            {
                // Keys use the 1-based level number, so index i reads "lvl-(i+1)", matching Save.
                if (data.ContainsKey("lvl-" + (i + 1)))
                {
                    levels[i].Load(data["lvl-" + (i + 1)]);
                }
            }

            for (int i = 0; i < topics.Count; i++)
            {
                if (data.ContainsKey(string.Format("topic-" + topics[i].TopicName)))
                {
                    topics[i].Load(data["topic-" + topics[i].TopicName]);
                }
            }

            if (data.ContainsKey(LEVEL_DATA_KEY + "-" + "highestLevel"))
            {
                // The saved value is a level number, so one is subtracted to get the index; for
                // example, "7" selects levels[6].
                highestUnlockedLevel = levels[System.Convert.ToInt32(data[LEVEL_DATA_KEY + "-" + "highestLevel"]) - 1];
            }
            else
            {
                // Saves without the highest-level key restart progress tracking at level 1.
                highestUnlockedLevel = levels[0];
            }

            if (data.ContainsKey("rate"))
            {
                showRateModal = System.Convert.ToBoolean(data["rate"]);
            }
            else
            {
                showRateModal = true;
            }
        }
    }

    /// <summary>
    /// Writes the keys that Load reads back. Dictionary.Add throws on a repeated key, so two topics
    /// with the same TopicName would make the save fail. highestUnlockedLevel must be set before
    /// saving.
    /// </summary>
    public override Dictionary<string, string> Save()
    {
        var data = new Dictionary<string, string>();

        for (int i = 0; i < topics.Count; i++)
        {
            data.Add("topic-" + topics[i].TopicName, topics[i].Save());
        }

        for (int i = 0; i < levels.Count; i++)
        {
            data.Add("lvl-" + (i + 1), levels[i].Save());
        }

        data.Add(LEVEL_DATA_KEY + "-" + "highestLevel", highestUnlockedLevel.LevelNumber.ToString());

        data.Add("rate", showRateModal.ToString());

        return data;
    }

    /// <summary>
    /// Reads the highest level number straight from a set of saved dictionaries keyed by UUID,
    /// without loading them. It returns 0 when this manager's entry or the key is missing.
    /// </summary>
    public int ExtractHighestLevel(Dictionary<string, Dictionary<string, string>> allData)
    {
        if (!allData.ContainsKey(UUID))
        {
            return 0;
        }
        else
        {
            Dictionary<string, string> data = allData[UUID];

            // This literal key equals LEVEL_DATA_KEY + "-" + "highestLevel" as written by Save, so
            // changing that constant would break this lookup.
            if (!data.ContainsKey("levelData-highestLevel"))
            {
                return 0;
            }
            else
            {
                return System.Convert.ToInt32(data["levelData-highestLevel"]);
            }
        }
    }
    #endregion
}
