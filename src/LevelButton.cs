/*
 * Represents one level on the map. UpdateState reads the level from the level manager and sets the
 * icon, interactivity and earned stars, and InitLevelDetails opens the details modal. The Animator
 * marks the current level, optionally after a one-shot unlock animation. Friend pictures are shown
 * on the FriendProgressItem slots. UpdateState must run before InitLevelDetails, since
 * InitLevelDetails reads the level that UpdateState stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MivoNor.Utils;

public class LevelButton : MonoBehaviour
{
    #region Settings
    /// <summary>
    /// Hashed once so the animator calls avoid string lookups.
    /// </summary>
    public static int BOOL_CURRENTLEVEL_HASH = Animator.StringToHash("BoolIsCurrentLevel");
    #endregion

    #region Inspector
    [Header("Settings")]
    [SerializeField] private int levelID;

    [Space]
    [SerializeField] private Sprite levelLockedIcon;
    [SerializeField] private Sprite levelUnlockedIcon;
    [SerializeField] private Sprite levelCompleteIcon;

    [Header("References")]
    [SerializeField] private Button levelButton;
    [SerializeField] private Image levelButtonImage;
    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private List<FriendProgressItem> friendProgressImages;
    [SerializeField] private Transform starContainer;
    [SerializeField] private List<GameObject> stars;
    #endregion

    #region Members
    private Level level;
    private Animator _animator;
    /// <summary>
    /// Counts presses on a locked level while dev hacks are on; UpdateState resets it.
    /// </summary>
    private int touchCount;
    #endregion

    #region Accessors
    public int LevelID { get { return levelID; } }
    public string LevelNumberText { get { return levelNumberText.text; } set { levelNumberText.text = value; } }
    #endregion

    #region Unity Functions
    protected void Awake()
    {
        levelNumberText.text = levelID.ToString();
        _animator = GetComponent<Animator>();
    }
    #endregion

    #region Public Functions
    public void InitLevelDetails()
    {
        // With dev hacks on, a locked level opens only after five presses have been counted.
        // Presses one to five raise touchCount to 5, and the sixth press opens the modal. Each
        // later press also opens it until UpdateState resets the count.
        if(level.IsLocked && MonoSingleton<Core>.Instance.IsDevHacksEnabled)
        {
            if (touchCount < 5)
            {
                touchCount++;
            }
            else
            {
                MonoSingleton<UIManager>.Instance.LevelDetailsModal.Init(levelID);
            }
        }
        else
        {
            MonoSingleton<UIManager>.Instance.LevelDetailsModal.Init(levelID);
        }
    }

    public void UpdateState()
    {
        // Level IDs are 1-based, so level 1 is at index 0.
        level = SaveableSingleton<LevelManager>.Instance.Levels[levelID - 1];
        touchCount = 0;

        // The checks run in order: complete, skipped, the highest unlocked level, then locked. A
        // level matching none of them keeps its previous icon and interactivity.
        if (level.IsComplete)
        {
            levelButton.interactable = true;
            levelButtonImage.sprite = levelCompleteIcon;
            starContainer.gameObject.SetActive(true);
        }
        else if (level.IsSkipped)
        {
            levelButton.interactable = true;
            levelButtonImage.sprite = levelUnlockedIcon;
            starContainer.gameObject.SetActive(true);
        }
        else if (levelID == SaveableSingleton<LevelManager>.Instance.HighestUnlockedLevel.LevelNumber)
        {
            levelButton.interactable = true;
            levelButtonImage.sprite = levelUnlockedIcon;
            starContainer.gameObject.SetActive(true);
        }
        else if (level.IsLocked)
        {
            levelButtonImage.sprite = levelLockedIcon;
            // Locked levels stay pressable only when dev hacks are on, which feeds the press
            // counting in InitLevelDetails.
            levelButton.interactable = false || MonoSingleton<Core>.Instance.IsDevHacksEnabled;
            starContainer.gameObject.SetActive(false);
        }


        for (int i = 0; i < stars.Count; i++)
        {
            // Example: StarsAchieved 2 shows the first two stars and hides the rest.
            stars[i].SetActive(i < level.StarsAchieved);
        }
    }

    public void PlayCurrentLevelAnimation(bool isNew)
    {
        if (isNew)
        {
            StartCoroutine(CR_LevelUnlock());
        }
        else
        {
            _animator.SetBool(BOOL_CURRENTLEVEL_HASH, true);
        }
    }

    public void UnsetCurrentLevel()
    {
        _animator.SetBool(BOOL_CURRENTLEVEL_HASH, false);
    }
    #endregion

    #region Coroutines
    private IEnumerator CR_LevelUnlock()
    {
        _animator.SetTrigger("TrigLevelUnlock");
        // The trigger takes effect on a later frame, so this first waits for the unlock state to
        // start and then for it to end before marking the level as current.
        yield return new WaitUntil(() => { return _animator.GetCurrentAnimatorStateInfo(0).IsName("LevelUnlock"); });
        yield return new WaitWhile(() => { return _animator.GetCurrentAnimatorStateInfo(0).IsName("LevelUnlock"); });
        _animator.SetBool(BOOL_CURRENTLEVEL_HASH, true);
    }
    #endregion

    #region Private Functions
    public void AddFriendProgress(List<PlayBookUser> friends)
    {
        if (friends != null)
        {
            // Removes the current user, matched by full name, from the caller's list itself rather
            // than from a copy.
            friends.RemoveAll((PlayBookUser f) => { return f.fullname == MonoSingleton<PlayfabManager>.Instance.CurrentUser.fullname; });
        }
        // Fills slots in list order, and slots without a friend are hidden through the
        // parameterless Init.
        for (int i = 0; i < friendProgressImages.Count; i++)
        {
            if (friends != null && i < friends.Count)
            {
                friendProgressImages[i].Init(friends[i].picture);
            }
            else
            {
                friendProgressImages[i].Init();
            }
        }
    }
    #endregion
}
