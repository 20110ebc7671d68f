/*
 * Keeps the live list of Achievement objects built from the configured AchievementData assets and
 * persists it through SaveableSingleton's Load and Save dictionaries. The list is null until Load
 * runs, so the lookups here need Load first. GoToNextAchievementTier swaps a tier in place,
 * keeping list order. CollectAchievement counts collections and feeds that count into the
 * achievement with ID "A", refreshing the achievements modal if it is showing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MivoNor.Utils;
using NaughtyAttributes;
using Random = UnityEngine.Random;

public class AchievementManager : SaveableSingleton<AchievementManager> {
    [SerializeField] [ReorderableList] List<AchievementData> achievementData;
    public List<AchievementData> AchievementData { get { return achievementData; } }
    
    List<Achievement> achievements;
    public List<Achievement> Achievements { get { return achievements; } }

    bool isCollectModalOpen;
    public bool IsCollectModalOpen {
        get { return isCollectModalOpen; }
        set { isCollectModalOpen = value; }
    }

    /// <summary>
    /// Number of collected achievements. It is saved under "achievementCount" and used as the
    /// progress of achievement "A".
    /// </summary>
    int achievementCount;
    
    public const string LevelProgressAchievementID = "LP";
    public const string HintsAchievementID = "UH";
    public const string ShufflesAchievementID = "USh";
    public const string SwapsAchievementID = "USw";
    public const string UniqueWordsAchievementID = "UW";
    public const string WordCountAchievementID = "WC";
    public const string LongWordAchievementID = "LW";
    public const string VeryLongWordAchievementID = "VLW";
    public const string WOTDAchievementID = "WOTD";
    public const string TopicWordsAchievementIDPrefix = "ATW-";
    public const string TopicStarsAchievementIDPrefix = "AS-";
    public const string BombAchievementID = "ET";
    public const string BuddyAchievementID = "MBT";
    public const string MultiplierAchievementID = "M";
    public const string DoubleWordAchievementID = "UDW";
    public const string TripleWordAchievementID = "UTW";
    public const string TileBlastModeAchievementID = "PTB";
    public const string BuddyTileModeAchievementID = "PBT";
    public const string WordLengthModeAchievementID = "PWL";
    public const string TimedModeAchievementID = "PT";
    public const string HangmanModeAchievementID = "PH";
    public const string ScoreAttackModeAchievementID = "PSA";
    public const string AchievementsAchievementID = "A";

    protected void Start() {
        UIManager.Instance.AchievementsModal.InitAchievements();
        isCollectModalOpen = false;
    }

    public void UpdateAchievementProgressByID(string achievementID, float progress) {
        // An unknown ID is ignored. If IDs repeat, only the first match is updated.
        Achievement achievement = achievements.Find((Achievement a) => { return a.Data.ID == achievementID; });
        if (achievement != null) {
            UpdateAchievementProgress(achievement, progress);
        }
    }
    
    public void UpdateAchievementProgress(Achievement achievement, float progress) {
        achievement.Progress = progress;
    }

    public void GoToNextAchievementTier(Achievement nextTier) {
        // Replacement happens only when an entry already carries the same ID as nextTier's data;
        // otherwise the list is unchanged. Reinserting at the old index keeps the display order.
        Achievement achievement = achievements.Find((Achievement a) => { return a.Data.ID == nextTier.Data.ID; });
        if (achievement != null) {
            int index = achievements.IndexOf(achievement);
            achievements.Remove(achievement);
            achievements.Insert(index, nextTier);
        }
    }

    public void CollectAchievement() {
        achievementCount++;
        UpdateAchievementProgressByID(AchievementsAchievementID, achievementCount);
        // Only while the modal is visible: reloads the row for "A" and re-sorts, since its
        // progress just changed.
        if (UIManager.Instance.AchievementsModal.gameObject.activeSelf) {
            for (int i = 0; i < UIManager.Instance.AchievementsModal.AchievementListItems.Count; i++) {
                if (UIManager.Instance.AchievementsModal.AchievementListItems[i].Achievement.Data.ID == AchievementsAchievementID) {
                    UIManager.Instance.AchievementsModal.AchievementListItems[i].LoadAchievement();
                }
            }
            UIManager.Instance.AchievementsModal.SortAchievements();
        }
    }

    /// <summary>
    /// Rebuilds the list in the order of the configured assets. Each saved entry is keyed by ID as
    /// "progress:collected:tier", so "5:1:2" gives progress 5, collected true and tier 2.
    /// </summary>
    public override void Load(Dictionary<string, string> data) {
        if (data != null && data.ContainsKey("achievementCount")) {
            achievementCount = Convert.ToInt32(data["achievementCount"]);
        }
        else {
            achievementCount = 0;
        }
        
        achievements = new List<Achievement>();
        foreach (AchievementData achievement in achievementData) {
            float savedProgress = 0;
            bool savedCollected = false;
            // These defaults apply when the ID has no saved entry, or when its entry does not
            // split into exactly three parts: progress 0, not collected, tier 1.
            int savedTier = 1;
            if (data != null && data.ContainsKey(achievement.ID)) {
                string[] savedValues = data[achievement.ID].Split(':');
                if (savedValues.Length == 3) {
                    savedProgress = Convert.ToSingle(savedValues[0]);
                    savedCollected = Convert.ToBoolean(Convert.ToInt32(savedValues[1]));
                    savedTier = Convert.ToInt32(savedValues[2]);
                }
            }
            achievements.Add(new Achievement(achievement, savedProgress, savedCollected, savedTier));
        }
    }

    public override Dictionary<string, string> Save() {
        var data = new Dictionary<string, string>();

        data.Add("achievementCount", achievementCount.ToString());
        
        foreach (Achievement achievement in achievements) {
            // Writes Progress, which is the live count for topic-word achievements, and writes the
            // collected flag as 0 or 1. Dictionary.Add throws if two achievements share an ID.
            data.Add(achievement.Data.ID, string.Format("{0}:{1}:{2}", achievement.Progress, Convert.ToInt32(achievement.Collected), achievement.CurrentTier));
        }
        
        return data;
    }
}
