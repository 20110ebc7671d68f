/*
 * Shows friend leaderboards for highest level, best word and total words in one modal, with one
 * tab per board. InitLeaderboard sends the player's own totals and clears the friend cache. It
 * then fetches the boards two seconds apart and selects the highest-level tab. Each loader hides
 * the old rows and asks PlayfabManager for entries. It fills a pooled row per entry once that user
 * has loaded, and keeps the row matching the current user as that board's scroll target. The tab
 * methods centre the list on that target through one shared coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using MivoNor.Audio;
using MivoNor.UI;
using System.Linq;
using MivoNor.Utils;

// User leaderboards modal

public class LeaderboardsModal : UIModal {

    #region [Fields]
    /// <summary>
    /// Row of the current user on each board, found by name while loading. It is reset to null at
    /// the start of every load, so a row from an earlier load is never centred on.
    /// </summary>
    private RectTransform highestLevelScrollTarget;
    private RectTransform bestWordScrollTarget;
    private RectTransform totalWordsScrollTarget;
    /// <summary>
    /// Guards ReloadLeaderboard against re-entry; it is set and cleared within the same call.
    /// </summary>
    private bool isReloading = false;
    /// <summary>
    /// The one centring coroutine shared by all tabs; each tab switch stops it before starting
    /// another.
    /// </summary>
    private Coroutine scrollCoroutine;

    [Header("Settings")]
    [SerializeField, TextArea(2, 4)] private string loadingScoresText;
    [SerializeField, TextArea(2, 4)] private string noFriendsText;
    [SerializeField, TextArea(2, 4)] private string notConnectedText;

    [Space(10.0f)]
    [SerializeField] private GameObject leaderboardListItemPrefab;

    [Space(10.0f)]
    [SerializeField] private AnimationCurve animCurve;

    [Header("Tabs")]
    [SerializeField] private Image highestLevelTab;
    [SerializeField] private Image bestWordTab;
    [SerializeField] private Image totalWordsTab;
    [SerializeField] private Transform divider;

    [Space(10.0f)]

    [SerializeField] private Sprite selectedTab;
    [SerializeField] private Sprite unselectedTab;

    [Header("Highest Level Content")]
    [SerializeField] private GameObject highestLevel;
    [SerializeField] private Transform highestLevelContainer;

    [SerializeField] private ScrollToItem highestLevelScrollToItem;
    [SerializeField] private ScrollRect highestLevelScrollView;
    [SerializeField] private TextMeshProUGUI highestLevelsLoadingText;

    [Header("Best Word Content")]
    [SerializeField] private GameObject bestWord;
    [SerializeField] private Transform bestWordContainer;

    [SerializeField] private ScrollToItem bestWordScrollToItem;
    [SerializeField] private ScrollRect bestWordScrollView;
    [SerializeField] private TextMeshProUGUI bestWordsLoadingText;

    [Header("Total Words Content")]
    [SerializeField] private GameObject totalWords;
    [SerializeField] private Transform totalWordsContainer;

    [SerializeField] private ScrollToItem totalWordsScrollToItem;
    [SerializeField] private ScrollRect totalWordsScrollView;
    [SerializeField] private TextMeshProUGUI totalWordsLoadingText;
    #endregion

    public void InitLeaderboard() {
        UpdateLeaderboardValues();

        OpenSelf(true);

        // Reset friend data cache to re-pull follower's data
        PlayfabManager.Instance.ResetFriendDataCache();
        // StartCoroutine runs CR_StartLoading up to its first wait at once. When logged in,
        // LoadHighestLevel has therefore already nulled highestLevelScrollTarget before
        // OpenHighestLevel runs, so that call skips centring unless the fetch answered
        // synchronously.
        StartCoroutine(CR_StartLoading());

        OpenHighestLevel();
    }

    /// <summary>
    /// The total-words count is cast to int. The best word is sent as a word ID plus score, and
    /// only when a highest-scoring word exists.
    /// </summary>
    private void UpdateLeaderboardValues()
    {
        // Update total words and best word leaderboard
        PlayfabManager.Instance.SetTotalWordsLeaderboard((int)DictionaryManager.Instance.GetTotalWordsSpelled());

        if (!string.IsNullOrEmpty(GameManager.Instance.HighestScoringWord))
            PlayfabManager.Instance.SetBestWordScoreLeaderboard(DictionaryManager.Instance.GetWordID(GameManager.Instance.HighestScoringWord), GameManager.Instance.HighestWordScore);
    }

    public void CloseLeaderboard() {
        CloseSelf();
    }

    public void OpenHighestLevel() {
        // Resets the list to its top (1 is the top in ScrollRect's normalized position) before any
        // centring.
        highestLevelScrollView.verticalNormalizedPosition = 1.0f;

		// Reorders the tabs so the chosen one draws above the divider and the others below it. For
		// this tab the result is total, best, divider, …, highest last; later siblings render on
		// top in Unity UI.
		divider.SetAsFirstSibling ();
        bestWordTab.transform.SetAsFirstSibling();
        totalWordsTab.transform.SetAsFirstSibling();
		highestLevelTab.transform.SetAsLastSibling ();

        bestWordTab.sprite = unselectedTab;
        totalWordsTab.sprite = unselectedTab;
        highestLevelTab.sprite = selectedTab;

        bestWord.SetActive(false);
        totalWords.SetActive(false);
        highestLevel.SetActive(true);

        if(scrollCoroutine != null)
            StopCoroutine(scrollCoroutine);

        // Centres on the player's row only if it was found in the last load; otherwise the list
        // stays at the top.
        if(highestLevelScrollTarget != null)
            scrollCoroutine = StartCoroutine(CR_WaitThenScroll(highestLevelScrollToItem, highestLevelScrollTarget));
    }

    public void OpenBestWord() {
        bestWordScrollView.verticalNormalizedPosition = 1.0f;

        divider.SetAsFirstSibling();
        highestLevelTab.transform.SetAsFirstSibling();
        totalWordsTab.transform.SetAsFirstSibling();
		bestWordTab.transform.SetAsLastSibling();

        highestLevelTab.sprite = unselectedTab;
        totalWordsTab.sprite = unselectedTab;
        bestWordTab.sprite = selectedTab;

        highestLevel.SetActive(false);
        totalWords.SetActive(false);
        bestWord.SetActive(true);

        if (scrollCoroutine != null)
            StopCoroutine(scrollCoroutine);

        if (bestWordScrollTarget != null)
            scrollCoroutine = StartCoroutine(CR_WaitThenScroll(bestWordScrollToItem, bestWordScrollTarget));
    }

    /// <summary>
    /// Same steps as the other tabs; the sprite lines run in a different order but give the same
    /// result.
    /// </summary>
    public void OpenTotalWords() {
        totalWordsScrollView.verticalNormalizedPosition = 1.0f;

		divider.SetAsFirstSibling ();
        highestLevelTab.transform.SetAsFirstSibling();
        bestWordTab.transform.SetAsFirstSibling();
		totalWordsTab.transform.SetAsLastSibling ();

        highestLevelTab.sprite = unselectedTab;
        totalWordsTab.sprite = selectedTab;
        bestWordTab.sprite = unselectedTab;

        highestLevel.SetActive(false);
        bestWord.SetActive(false);
        totalWords.SetActive(true);

        if (scrollCoroutine != null)
            StopCoroutine(scrollCoroutine);

        if (totalWordsScrollTarget != null)
            scrollCoroutine = StartCoroutine(CR_WaitThenScroll(totalWordsScrollToItem, totalWordsScrollTarget));
    }

    /// <summary>
    /// Highest level loads at once, total words after about 2 s and best word after about 4 s. If
    /// the object is deactivated, Unity stops this coroutine and the later boards are not fetched.
    /// </summary>
    private IEnumerator CR_StartLoading() {
        LoadHighestLevel();
        yield return new WaitForSeconds(2.0f);
        LoadTotalWords();
        yield return new WaitForSeconds(2.0f);
        LoadBestWord();
    }

    /// <summary>
    /// Refetches only the best-word and total-words boards. Both calls just start requests, so the
    /// flag clears before results arrive.
    /// </summary>
    public void ReloadLeaderboard() {
        if (!isReloading) {
            isReloading = true;

            LoadBestWord();
            LoadTotalWords();

            isReloading = false;
        }
    }

    /// <summary>
    /// Hides every existing row so old rows don't stay beside the new ones.
    /// </summary>
    private void LoadHighestLevel() {
        foreach(Transform child in highestLevelContainer) {
            child.gameObject.SetActive(false);
        }

        // A player who is not logged in gets no fetch; the panel shows the not-connected text and
        // the rows stay hidden.
        if (FacebookManager.Instance.IsLoggedIn) {
            highestLevelsLoadingText.text = loadingScoresText;
            highestLevelsLoadingText.transform.parent.gameObject.SetActive(true);

            highestLevelScrollTarget = null;

            // Runs when results arrive. Each entry gets a pooled row under the container, and
            // CR_LoadScore fills its text later.
            PlayfabManager.Instance.GetFriendsLevelProgress(leaderboard => {
                if (leaderboard.entries.Count > 0) {
                    for (int i = 0; i < leaderboard.entries.Count; ++i) {

                        GameObject itemObject = PoolingManager.Instance.GetNextInactive(leaderboardListItemPrefab, true);
                        itemObject.SetActive(true);
                        itemObject.transform.SetParent(highestLevelContainer);
                        // SetParent keeps world scale by default, which can change localScale, so
                        // it is reset to one.
                        itemObject.transform.localScale = Vector3.one;

                        // Matched by full name; if several entries share the name, the last one
                        // becomes the target.
                        if (leaderboard.entries[i].user.fullname == PlayfabManager.Instance.CurrentUser.fullname)
                            highestLevelScrollTarget = itemObject.GetComponent<RectTransform>();

                        LeaderboardListItem item = itemObject.GetComponent<LeaderboardListItem>();
                        StartCoroutine(CR_LoadScore(item, leaderboard.entries[i], leaderboard));
                    }

                    // The panel hides 1.5 s after the rows are created, whether or not they have
                    // filled. With no entries it stays visible with the no-friends text.
                    StartCoroutine(CR_WaitThenDisableText(highestLevelsLoadingText.transform.parent.gameObject));
                }
                else
                    highestLevelsLoadingText.text = noFriendsText;

                if (scrollCoroutine != null)
                    StopCoroutine(scrollCoroutine);
            });
        } else {
            highestLevelsLoadingText.text = notConnectedText;
            highestLevelsLoadingText.transform.parent.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same flow as LoadHighestLevel, but it does not stop the scroll coroutine when results
    /// arrive.
    /// </summary>
    private void LoadTotalWords() {
        foreach (Transform child in totalWordsContainer) {
            child.gameObject.SetActive(false);
        }

        if (FacebookManager.Instance.IsLoggedIn) {
            totalWordsLoadingText.text = loadingScoresText;
            totalWordsLoadingText.transform.parent.gameObject.SetActive(true);

            totalWordsScrollTarget = null;

            PlayfabManager.Instance.GetFriendsTotalWords(leaderboard => {
                if (leaderboard.entries.Count > 0) {
                    for (int i = 0; i < leaderboard.entries.Count; ++i) {

                        GameObject itemObject = PoolingManager.Instance.GetNextInactive(leaderboardListItemPrefab, true);
                        itemObject.SetActive(true);
                        itemObject.transform.SetParent(totalWordsContainer);
                        itemObject.transform.localScale = Vector3.one;

                        if (leaderboard.entries[i].user.fullname == PlayfabManager.Instance.CurrentUser.fullname)
                            totalWordsScrollTarget = itemObject.GetComponent<RectTransform>();

                        LeaderboardListItem item = itemObject.GetComponent<LeaderboardListItem>();
                        StartCoroutine(CR_LoadScore(item, leaderboard.entries[i], leaderboard));
                    }

                    StartCoroutine(CR_WaitThenDisableText(totalWordsLoadingText.transform.parent.gameObject));
                }
                else
                    totalWordsLoadingText.text = noFriendsText;
            });
        } else {
            totalWordsLoadingText.text = notConnectedText;
            totalWordsLoadingText.transform.parent.gameObject.SetActive(true);   
        }
    }

    /// <summary>
    /// Same flow, except that DecodeBestWord unpacks each score into a word ID (x) and a score (y).
    /// </summary>
    private void LoadBestWord() {
        foreach (Transform child in bestWordContainer) {
            child.gameObject.SetActive(false);
        }

        if (FacebookManager.Instance.IsLoggedIn) {
            bestWordsLoadingText.text = loadingScoresText;
            bestWordsLoadingText.transform.parent.gameObject.SetActive(true);

            bestWordScrollTarget = null;

            PlayfabManager.Instance.GetFriendsBestWordScore(leaderboard => {
                if (leaderboard.entries.Count > 0) {
                    // All word IDs are looked up in one call before the rows are built.
                    Dictionary<int, string> wordContents = DictionaryManager.Instance.GetWordsByIDs(leaderboard.entries.Select(e => (int)PlayfabManager.Instance.DecodeBestWord(e.score).x).ToList());

                    for (int i = 0; i < leaderboard.entries.Count; ++i) {

                        GameObject itemObject = PoolingManager.Instance.GetNextInactive(leaderboardListItemPrefab, true);
                        itemObject.SetActive(true);
                        itemObject.transform.SetParent(bestWordContainer);
                        itemObject.transform.localScale = Vector3.one;

                        if (leaderboard.entries[i].user.fullname == PlayfabManager.Instance.CurrentUser.fullname)
                            bestWordScrollTarget = itemObject.GetComponent<RectTransform>();

                        LeaderboardListItem item = itemObject.GetComponent<LeaderboardListItem>();
                        Vector2 entryScore = PlayfabManager.Instance.DecodeBestWord(leaderboard.entries[i].score);
                        // An ID missing from the map shows "---" as the word instead.
                        StartCoroutine(CR_LoadScoreWithWord(item, leaderboard.entries[i], leaderboard, (int)entryScore.y, wordContents.ContainsKey((int)entryScore.x) ? wordContents[(int)entryScore.x] : "---"));
                    }

                    StartCoroutine(CR_WaitThenDisableText(bestWordsLoadingText.transform.parent.gameObject));
                }
                else
                    bestWordsLoadingText.text = noFriendsText;
                
            });
        } else {
            bestWordsLoadingText.text = notConnectedText;
            bestWordsLoadingText.transform.parent.gameObject.SetActive(true);
        }
    }

    private IEnumerator CR_WaitThenDisableText(GameObject textToDisable) {
        yield return new WaitForSeconds(1.5f);
        textToDisable.SetActive(false);
    }

    /// <summary>
    /// Waits for the user's data, then fills the row with the raw score and no word. If HasLoaded
    /// never becomes true, the row is never filled.
    /// </summary>
    private IEnumerator CR_LoadScore(LeaderboardListItem item, LeaderboardEntry entry, Leaderboard leaderboard) {
        yield return new WaitUntil(() => entry.user.HasLoaded);

        item.Init(entry.user.playfabID, entry.user.picture, entry.place, entry.user.fullname, entry.score, string.Empty);
    }

    private IEnumerator CR_LoadScoreWithWord(LeaderboardListItem item, LeaderboardEntry entry, Leaderboard leaderboard, int score, string word)
    {
        yield return new WaitUntil(() => entry.user.HasLoaded);

        item.Init(entry.user.playfabID, entry.user.picture, entry.place, entry.user.fullname, score, word);
    }

    /// <summary>
    /// Spreads the centring over three frames. Toggling the active state re-runs the object's
    /// OnDisable and OnEnable, and the forced rebuild gives new rows their final layout before
    /// CentreOnItem measures them.
    /// </summary>
    private IEnumerator CR_WaitThenScroll(ScrollToItem scroll, RectTransform target)
    {
        scroll.gameObject.SetActive(false);
        scroll.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.gameObject.transform as RectTransform);

        yield return new WaitForEndOfFrame();
        scroll.gameObject.SetActive(false);
        scroll.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();
        scroll.CentreOnItem(target, false);
    }
}
