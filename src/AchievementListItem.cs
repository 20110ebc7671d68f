/*
 * Renders one achievement row and handles collecting its reward. Init stores an achievement and
 * counts a tier. LoadAchievement then either calls Init again with the achievement's Data.Child
 * until the row's tier count matches the achievement's CurrentTier or the final tier is reached,
 * or it fills the row in one of three states: in progress with a bar and reward preview, complete
 * with a collect button, or collected on the final tier. The collect button calls CollectReward
 * for coin rewards or CollectCostume for costume rewards. Each of these marks the achievement
 * collected, advances its tier, reloads the row, notifies the AchievementManager and raises the
 * static OnAchievementCollected event.
 */
using UnityEngine;
using TMPro;
using MivoNor.Audio;

/// <summary>
/// Represents an achievement list item that can be found on the Achievements Modal
/// </summary>
public class AchievementListItem : MonoBehaviour
{
    /// <summary>
    /// Achievement collected event
    /// </summary>
    public static event AchievementCollectedDelegate OnAchievementCollected;

    #region Referencess
    [Header("Settings")]
    [SerializeField] private Color defaultBgColor;
    [SerializeField] private Color completedBGColor;
    [Header("References")]
    [SerializeField] private UnityEngine.UI.Image listItemBackgound;
    [SerializeField] private TextMeshProUGUI nameLabel;
    [SerializeField] private TextMeshProUGUI descriptionLabel;
    [SerializeField] private UnityEngine.UI.Image iconImage;
    [SerializeField] private UnityEngine.UI.Slider progressBar;
    [SerializeField] private TextMeshProUGUI progressLabel;
    [SerializeField] private GameObject rewardContainer;
    [SerializeField] private TextMeshProUGUI rewardLabel;
    [SerializeField] private UnityEngine.UI.Image rewardCostumeImage;
    [SerializeField] private UnityEngine.UI.Button collectButton;
    [SerializeField] private TextMeshProUGUI collectButtonText;
    [SerializeField] private UnityEngine.UI.Image collectCostumeImage;
    [Header("VFX")]
    [SerializeField] private GameObject collectCoinVFX;
    [Header("Sounds")]
    [SerializeField] private SoundHelper collectSound;
    #endregion

    #region Privates
    /// <summary>
    /// <c>True</c> if this is the first time rendering this list item, otherwise <c>False</c>
    /// </summary>
    private bool isFirstLoad = true;
    private Achievement achievement;
    /// <summary>
    /// Counts how many times Init has run on this row, including the calls LoadAchievement makes
    /// while walking to a later tier. LoadAchievement compares it with the achievement's
    /// CurrentTier to decide whether to step on. Within this class it is only ever incremented,
    /// never reset.
    /// </summary>
    private int tier = 0;
    #endregion

    #region Accessors
    public Achievement Achievement => achievement;
    #endregion

    #region Public Functions
    /// <summary>
    /// Initializes the UI with an Achievement
    /// </summary>
    /// <param name="achievement">Achievement the initialize for</param>
    public void Init(Achievement achievement)
    {
        this.achievement = achievement;
        // Every Init adds one, so walking a chain from tier 1 to tier 3 takes three Init calls and
        // leaves tier at 3.
        tier++;

        // The manager is asked to go to the next tier only when its Achievements collection does
        // not report containing this achievement. Whether the new Achievement objects built in
        // LoadAchievement count as contained depends on how Achievement equality is defined.
        if (!SaveableSingleton<AchievementManager>.Instance.Achievements.Contains(achievement))
        {
            SaveableSingleton<AchievementManager>.Instance.GoToNextAchievementTier(achievement);
        }

        LoadAchievement();
    }

    /// <summary>
    /// Initializes this list item and loads the achievement data
    /// </summary>
    public void LoadAchievement()
    {
        gameObject.SetActive(true);

        iconImage.sprite = achievement.Data.Icon;
        nameLabel.text = achievement.Data.AchievementName;
        descriptionLabel.text = achievement.Data.Description;

        // While the row's tier count differs from CurrentTier and more tiers exist, the row steps
        // to Data.Child through Init, which adds one to tier and reloads. This recursion stops
        // once the counts match or IsFinalTier is true. Example: a first Init sets tier to 1; with
        // CurrentTier 3 it recurses twice before anything is drawn.
        if (achievement.CurrentTier != tier && !achievement.IsFinalTier)
        {
            // Only the first load carries the stored Collected flag into the child tier. On later
            // loads the child starts uncollected, so its own reward can be claimed.
            if (isFirstLoad)
            {
                Init(new Achievement(achievement.Data.Child, achievement.Progress, achievement.Collected, achievement.CurrentTier));
            }
            else
            {
                Init(new Achievement(achievement.Data.Child, achievement.Progress, false, achievement.CurrentTier));
            }
        }
        else
        {
            if (achievement.IsComplete)
            {
                if (achievement.Collected)
                {
                    // A collected final tier has nothing left to claim, so the reward, progress
                    // bar and button are hidden and the completed colour is used.
                    if (achievement.IsFinalTier)
                    {
                        listItemBackgound.color = completedBGColor;
                        rewardContainer.gameObject.SetActive(false);
                        progressBar.gameObject.SetActive(false);
                        collectButton.gameObject.SetActive(false);
                        isFirstLoad = false;
                    }
                    else
                    {
                        // A collected tier that is not the last moves the achievement on one tier
                        // and rebuilds the row from the child data with Collected false. The next
                        // tier then shows its own progress or collect button.
                        achievement.CurrentTier++;
                        Init(new Achievement(achievement.Data.Child, achievement.Progress, false, achievement.CurrentTier));
                    }
                }
                else
                {
                    // The tier is complete but not yet claimed, so the progress bar and reward
                    // preview give way to an enabled collect button. Its content and click handler
                    // are chosen by the reward type.
                    listItemBackgound.color = defaultBgColor;
                    progressBar.gameObject.SetActive(false);
                    rewardContainer.gameObject.SetActive(false);
                    collectButton.gameObject.SetActive(true);

                    collectButton.interactable = true;

                    if (achievement.Data.AchievmentRewardType == AchievementData.RewardType.Coins)
                    {
                        collectCostumeImage.gameObject.SetActive(false);
                        collectButtonText.gameObject.SetActive(true);
                        collectButtonText.text = string.Format("Collect {0} {1}", achievement.Data.Reward, "<sprite name=\"Icon - Coin\">");
                        // Listeners are cleared before one is added so that repeated reloads of
                        // the same row don't stack handlers and fire the collect logic several
                        // times per click.
                        collectButton.onClick.RemoveAllListeners();
                        collectButton.onClick.AddListener(CollectReward);
                    }
                    else if (achievement.Data.AchievmentRewardType == AchievementData.RewardType.Costume)
                    {
                        collectButtonText.gameObject.SetActive(false);
                        collectCostumeImage.gameObject.SetActive(true);
                        collectCostumeImage.sprite = achievement.Data.LinkedCostume.GetListItemSprite();
                        collectButton.onClick.RemoveAllListeners();
                        collectButton.onClick.AddListener(CollectCostume);
                    }

                    isFirstLoad = false;
                }
            }
            else
            {
                listItemBackgound.color = defaultBgColor;
                progressLabel.text = string.Format("{0:N0} / {1:N0}", achievement.Progress, achievement.Goal);
                // The ratio is capped at 1, and any value above 0 is then held between 0.132 and
                // 0.98, so a small start still shows a visible fill and an unfinished goal never
                // looks full. For example, a ratio of 0.05 shows as 0.132, 0.5 stays 0.5, a capped
                // 1 shows as 0.98, and 0 stays 0.
                float progress = Mathf.Min(achievement.Progress / achievement.Goal, 1f);
                if (progress > 0)
                    progress = Mathf.Clamp(progress, 0.132f, 0.98f);

                progressBar.value = progress;
                progressBar.gameObject.SetActive(true);
                rewardContainer.gameObject.SetActive(true);

                if (achievement.Data.AchievmentRewardType == AchievementData.RewardType.Coins)
                {
                    rewardLabel.gameObject.SetActive(true);
                    rewardCostumeImage.gameObject.SetActive(false);
                    rewardLabel.text = string.Format("{0} {1}", achievement.Data.Reward, "<sprite name=\"Icon - Coin\">");
                }
                else if (achievement.Data.AchievmentRewardType == AchievementData.RewardType.Costume)
                {
                    rewardLabel.gameObject.SetActive(false);
                    rewardCostumeImage.gameObject.SetActive(true);
                    rewardCostumeImage.sprite = achievement.Data.LinkedCostume.GetListItemSprite();
                }

                collectButton.gameObject.SetActive(false);
                isFirstLoad = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Spawns a copy of the coin VFX prefab under the collect button; worldPositionStays false
    /// places it at the button's local origin. It is then reparented to the UIManager with its
    /// world position kept, so it no longer moves or hides with this row when the row reloads. The
    /// collect particle system is switched off before the caller starts Collect.
    /// </summary>
    private GameObject CollectCoinsReadyFX()
    {
        //emit coin vfx from button
        GameObject currentCoinVFX = Instantiate(collectCoinVFX, collectButton.transform, false);
        currentCoinVFX.transform.SetParent(UIManager.Instance.transform);
        currentCoinVFX.SetActive(true);
        CoinsVFX coinsVfx = currentCoinVFX.GetComponent<CoinsVFX>();
        //turn off coins
        coinsVfx.CollectPS.gameObject.SetActive(false);

        return currentCoinVFX;
    }

    #region Button Functions
    /// <summary>
    /// Gives the player the reward, increments tier, reloads UI, and invokes the <seealso cref="OnAchievementCollected"/> event
    /// </summary>
    public void CollectReward()
    {
        GameObject currentCoinVFX = CollectCoinsReadyFX();
        var coinsVfx = currentCoinVFX.GetComponent<CoinsVFX>();
        int amt = achievement.Data.Reward;
        // Coins are granted from inside the callbacks passed to Collect and AttractSystem, not
        // directly in this method. The reload, manager call and event below therefore do not wait
        // for the coins.
        coinsVfx.Collect((short)amt, () =>
        {
            bool isFirst = true;
            UIManager.Instance.LevelSelectScreen.CoinsParticleAttractor.AttractSystem(coinsVfx.CollectPS, (float progress, float numParticles) =>
            {
                // However many times the progress callback runs, this flag lets AddCoins run only
                // on the first call, so the whole amount is granted once.
                if(isFirst)
                {
                    SaveableSingleton<GameManager>.Instance.AddCoins(amt);
                    isFirst = false;
                }
            }, () =>
            {
                // When the attraction finishes, the spawned copy is hidden and destroyed, since
                // each collect instantiates a new one.
                coinsVfx.gameObject.SetActive(false);
                Destroy(currentCoinVFX);
            });
        });

        if(collectSound != null)
        {
            collectSound.Play();
        }
        
        // The event is given the tier collected here, not the next one LoadAchievement moves to.
        Achievement collected = achievement;
        achievement.Collected = true;
        // Advancing CurrentTier before the reload makes it differ from the row's tier count, so
        // LoadAchievement moves the row to the child tier as a fresh, uncollected achievement. On
        // the final tier the reload shows the completed state instead.
        if (!achievement.IsFinalTier)
        {
            achievement.CurrentTier++;
        }
        LoadAchievement();

        SaveableSingleton<AchievementManager>.Instance.CollectAchievement();

        if (OnAchievementCollected != null)
        {
            OnAchievementCollected(collected, this);
        }
    }

    /// <summary>
    /// Gives the player the reward, increments tier, reloads UI, and invokes the <seealso cref="OnAchievementCollected"/> event
    /// </summary>
    public void CollectCostume()
    {
        if (collectSound != null)
        {
            collectSound.Play();
        }

        // The event is given the tier collected here, not the next one LoadAchievement moves to.
        Achievement collected = achievement;
        achievement.Collected = true;
        if (!achievement.IsFinalTier)
        {
            achievement.CurrentTier++;
        }

        // The costume is unlocked before LoadAchievement because the reload can replace
        // this.achievement with the child tier's achievement, whose LinkedCostume may differ.
        SaveableSingleton<CharacterManager>.Instance.UnlockCostume(achievement.Data.LinkedCostume, true);
        LoadAchievement();

        SaveableSingleton<AchievementManager>.Instance.CollectAchievement();

        if (OnAchievementCollected != null)
        {
            OnAchievementCollected(collected, this);
        }
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Event that is invoked when a reward is collected by the player
    /// </summary>
    /// <param name="achievement">The achievement data</param>
    /// <param name="listItem">The achievement list item</param>
    public delegate void AchievementCollectedDelegate(Achievement achievement, AchievementListItem listItem);
    #endregion
}
