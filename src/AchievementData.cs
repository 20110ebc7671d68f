/*
 * Defines an achievement tier as a Unity asset: its ID, text, goal, icon and a reward that is
 * either coins or a linked costume. Tiers form a singly linked chain through child.
 * CheckIfComplete walks that chain, looking up live state in AchievementManager.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Achievement000", menuName = "Owls and Vowels/Achievement", order = 3)]
public class AchievementData : ScriptableObject {
    [SerializeField]
    [Tooltip("Must be unique")]
    private string id;
    public string ID { get { return id; } }
    
    [SerializeField] string achievementName;
    public string AchievementName { get { return achievementName; } }
    
    [SerializeField] [TextArea(2, 4)] string description;
    public string Description { get { return description; } }

    [SerializeField] int goal;
    public int Goal { get { return goal; } }

    [SerializeField] Sprite icon;
    public Sprite Icon { get { return icon; } }
    
    public enum RewardType {
        Coins,
        Costume
    }

    [SerializeField] private RewardType rewardType;

    public RewardType AchievmentRewardType {
        get { return rewardType; }
    }
    
    [SerializeField]
    [ShowIf("ShowIfCoinReward")] private int reward;
    public int Reward { get { return reward; } }
    
    [SerializeField]
    [ShowIf("ShowIfCostumeReward")] private CostumeData linkedCostume;
    public CostumeData LinkedCostume { get { return linkedCostume; } }

    [SerializeField] AchievementData child;
    public AchievementData Child { get { return child; } }
    
    /// <summary>
    /// Recurses down the child chain until it reaches targetAchievement, returning false if the
    /// chain ends first. At the target, a live Achievement for it decides: IsComplete when
    /// checkComplete is true, mere presence otherwise. With no live entry, the search goes on down
    /// the chain with checkComplete false, so any later live tier counts as true.
    /// </summary>
    public bool CheckIfComplete(AchievementData targetAchievement, bool checkComplete = true) {
        if (targetAchievement == this) {
            Achievement achievement = AchievementManager.Instance.Achievements.Find((Achievement a) => { return a.Data == this; });
            if (achievement != null) {
                return checkComplete ? achievement.IsComplete : true;
            } else if (child == null) {
                return false;
            } else {
                return child.CheckIfComplete(child, false);
            }
        } else {
            if (child == null) {
                return false;
            }
            return child.CheckIfComplete(targetAchievement, true);
        }
    }

    private bool ShowIfCoinReward() {
        return rewardType == RewardType.Coins;
    }

    private bool ShowIfCostumeReward() {
        return rewardType == RewardType.Costume;
    }

    /// <summary>
    /// Inspector button. It only acts when the reward is a costume and one is assigned.
    /// </summary>
    [Button]
    public void BindToCostume() {
        if (rewardType == RewardType.Costume && linkedCostume != null) {
            linkedCostume.SetLinkedAchievement(this);
        }
    }

    /// <summary>
    /// Switches the reward type as well, so the costume field becomes the visible and active
    /// reward.
    /// </summary>
    public void SetLinkedCostume(CostumeData link) {
        rewardType = RewardType.Costume;
        linkedCostume = link;
    }
}
