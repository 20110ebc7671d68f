/*
 * Pairs one achievement tier's configured data with its saved progress, collected flag and tier
 * number. For IDs starting "AS-" or "ATW-", Goal is computed from that topic in LevelManager. For
 * "ATW-" IDs, Progress is also read live from LevelManager.
 */
using System;
using MivoNor.Utils;

public class Achievement {
    AchievementData data;
    public AchievementData Data { get { return data;} }
    
    float progress;
    public float Goal {
        get {
            // The topic index is the ID's second dash-separated part. "AS-2" reads topic 2 and
            // gives three per level in it. A non-numeric part makes Convert.ToInt32 throw.
            if (data.ID.StartsWith("AS-")) {
                string[] splitString = data.ID.Split('-');
                int topicID = Convert.ToInt32(splitString[1]);
                return SaveableSingleton<LevelManager>.Instance.Topics[topicID].Levels.Count * 3;
            }
            else if (data.ID.StartsWith("ATW-")) {
                string[] splitString = data.ID.Split('-');
                int topicID = Convert.ToInt32(splitString[1]);
                return SaveableSingleton<LevelManager>.Instance.Topics[topicID].AllTopicWords.Count;
            }

            return data.Goal;
        }
    }

    public float Progress {
        get {
            // For these IDs the getter ignores the stored field that the setter writes.
            if (data.ID.StartsWith("ATW-")) {
                string[] splitString = data.ID.Split('-');
                int topicID = Convert.ToInt32(splitString[1]);
                return SaveableSingleton<LevelManager>.Instance.Topics[topicID].CompletedTopicWords.Count;
            }
            return progress;
        }
        set {
            progress = value;
        }
    }

    int currentTier;
    public int CurrentTier {
        get { return currentTier; }
        set { currentTier = value; }
    }

    bool collected;
    public bool Collected {
        get { return collected; }
        set { collected = value; }
    }

    public bool IsComplete {
        get {
            // Reads the stored field, not Progress. With Goal 0, a progress of 0 gives NaN and is
            // not complete; any positive progress gives infinity and is complete.
            return (progress/Goal) >= 1f;
        }
    }
    
    public bool IsFinalTier {
        get {
            return data.Child == null;
        }
    }
    
    public Achievement(AchievementData data, float progress, bool collected, int currentTier) {
       this.data = data;
       this.progress = progress;
       this.collected = collected;
       this.currentTier = currentTier;
    }
}
