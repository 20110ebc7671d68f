/*
 * Shows one level's titles, best score, stars, objective, friend scores and power-up counts before
 * play. Init fills them from Levels[id − 1] and opens the modal; StartLevel then starts the stored
 * level. The level-select dock is hidden while the modal is enabled.
 */
using MivoNor.Audio;
using MivoNor.UI;
using TMPro;
using UnityEngine;

public class LevelDetailsModal : UIModal {

    #region [Editor Fields]
    [Header("Elements")]
    [SerializeField] private TextMeshProUGUI levelTitleText;
    [SerializeField] private TextMeshProUGUI topicTitleText;
    [SerializeField] private TextMeshProUGUI previousBestText;

    [SerializeField] private StarsWidget starsWidget;

    [SerializeField] private LevelLeaderboardsWidget leaderboards;

    [Space]
    [SerializeField] private RectTransform powerUpsContainer;
    [SerializeField] private PowerUpButton hintButton;
    [SerializeField] private PowerUpButton shuffleButton;
    [SerializeField] private PowerUpButton swapButton;

    [Header("Objectives")]
    [SerializeField] private TextMeshProUGUI levelTypeLabel;
    [SerializeField] private LevelObjectiveListItem objective;

    [Header("Sounds")]
    [SerializeField] private SoundHelper selectLevelSound;
    [SerializeField] private SoundHelper startLevelSound;
    #endregion

    #region [Variables]
    /// <summary>
    /// Set by Init and read by StartLevel, so Init must run first.
    /// </summary>
    int levelId;
    Level level;

    [SerializeField] private Vector2 powerUpsDefaultPos = new Vector2(0f, -287f);
    [SerializeField] private Vector2 powerUpsIPadPos = new Vector2(0f, -257f);
    #endregion

    #region [MonoBehaviour Functions]
    protected override void OnEnable() {
        base.OnEnable();
        UIManager.Instance.LevelSelectScreen.HideDock();
    }

    protected void OnDisable() {
        UIManager.Instance.LevelSelectScreen.ShowDock();
    }
    #endregion

    /// <summary>
    /// IDs are 1-based: id 1 reads Levels[0], and id must be in range because it is indexed
    /// directly. A null slot only logs a warning, but the counters and sound still run.
    /// </summary>
    public void Init(int id) {
        levelId = id;

        if (LevelManager.Instance.Levels[id - 1] != null) {
            level = LevelManager.Instance.Levels[id - 1];

            // Set top labels
            levelTitleText.text = "Level " + id;
            topicTitleText.text = level.Topic.TopicName.ToUpper();
            previousBestText.text = level.HighScore.ToString();
            levelTypeLabel.text = LevelManager.Instance.GetFormattedLevelMode(level);

            objective.Set(level);

            // Completed levels show the objective achieved; all others show it empty.
            if (level.IsComplete)
                objective.Achieve();
            else
                objective.Empty();

            OpenSelf(true);

            starsWidget.SetStars(level.StarsAchieved);
            leaderboards.GetFriendScores(levelId, level.HighScore);

            // Power-ups stay hidden while level 1 is the highest unlocked. The row is placed at
            // the IsIPadPro position or the default one.
            powerUpsContainer.gameObject.SetActive(LevelManager.Instance.HighestUnlockedLevel.LevelNumber > 1);
            powerUpsContainer.anchoredPosition = UIManager.IsIPadPro() ? powerUpsIPadPos : powerUpsDefaultPos;
        } else {
            Debug.LogWarning("[LevelDetailsModal]::Bad Level ID: " + id);
        }

        ReloadCounters();

        if(selectLevelSound != null)
            selectLevelSound.Play();
    }

    public void StartLevel() {
        LevelManager.Instance.StartLevel(levelId);

        if (startLevelSound != null)
            startLevelSound.Play();
    }

    public void OpenStore() {
        UIManager.Instance.StoreModal.Init(true);
    }

    private void ReloadCounters() {
        hintButton.UpdateCount(GameManager.Instance.PowerUpManager.HintCount);
        shuffleButton.UpdateCount(GameManager.Instance.PowerUpManager.ShuffleCount);
        swapButton.UpdateCount(GameManager.Instance.PowerUpManager.SwapCount);
    }
}
