/*
 * Shows a level's friend highscores when the player is logged in to Facebook, or a login prompt
 * and the player's own score otherwise. The scores are requested from PlayFab with a callback.
 * Each qualifying entry takes a pooled HighscoreListItem placed in the container, and a coroutine
 * waits for that entry's user data to load before filling the row. Login closes the current modal
 * and opens the login screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MivoNor.Utils;
using TMPro;

public class LevelLeaderboardsWidget : MonoBehaviour
{
    #region Inspector
    [Header("References")]
    [SerializeField] private GameObject highscoreListItemPrefab;

    [Header("Elements")]
    [SerializeField] private TextMeshProUGUI loadingText;

    [SerializeField] private RectTransform highscoresContainer;
    [SerializeField] private GameObject loginElement;
    [SerializeField] private TextMeshProUGUI scoreLabel;

    [Header("Settings")]
    [SerializeField] private int highscoresToLoad = 10;
    #endregion

    #region Members
    // Counts the requests, so a reply that is not for the latest one can be told apart.
    private int lastRequest;
    #endregion

    #region Accessors
    #endregion

    #region Unity Functions
    #endregion

    #region Public Functions
    public void GetFriendScores(Level level, int score)
    {
        GetFriendScores(level.LevelNumber, score);
    }

    public void GetFriendScores(int levelId, int score)
    {
        // Hides rows from the previous call; pooled rows are released by deactivation rather than
        // destroyed.
        foreach(RectTransform child in highscoresContainer)
        {
            child.gameObject.SetActive(false);
        }

        if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn)
        {
            loginElement.SetActive(false);

            // Shows the loading panel and hides the list until the reply comes.
            loadingText.transform.parent.gameObject.SetActive(true);
            highscoresContainer.gameObject.SetActive(false);
            loadingText.text = "Loading scores...";
            int request = ++lastRequest;
            MonoSingleton<PlayfabManager>.Instance.GetFriendsLeaderboard(levelId, (Leaderboard leaderboard) => {
                // A late reply for an earlier request, such as another level's, adds no rows.
                if (request != lastRequest)
                {
                    return;
                }

                if (leaderboard.entries.Count > 0)
                {
                    // Walks up to highscoresToLoad places, skipping places past the end of the
                    // list and entries with a score of zero or less. Example: highscoresToLoad 10
                    // and three entries scoring 50, 20 and 0 give two rows.
                    for (int i = 0; i < highscoresToLoad; i++)
                    {
                        if(i < leaderboard.entries.Count && leaderboard.entries[i].score > 0)
                        {
                            // Coroutines cannot start on an inactive object, so rows are made only
                            // while the widget is active in the hierarchy.
                            if (gameObject.activeInHierarchy)
                            {
                                GameObject newHighscoreListItem = MonoSingleton<PoolingManager>.Instance.GetNextInactive(highscoreListItemPrefab, true);
                                newHighscoreListItem.SetActive(true);
                                // Reparented into the container with its scale reset, because the
                                // pooled object may come from elsewhere.
                                newHighscoreListItem.transform.SetParent(highscoresContainer);
                                newHighscoreListItem.transform.localScale = Vector3.one;
                                HighscoreListItem newListItem = newHighscoreListItem.GetComponent<HighscoreListItem>();
                                StartCoroutine(CR_LoadHighScore(newListItem, leaderboard.entries[i], leaderboard));
                            }
                            else if (MonoSingleton<Core>.Instance.IsDebugging)
                            {
                                Debug.Log("gameobject not active, friends entries will not load");
                            }
                        }
                    }
                    // The loading panel stays up for 1.5 seconds and then hides, even when every
                    // entry was skipped.
                    StartCoroutine(CR_WaitThenDisableText(loadingText.transform.parent.gameObject));
                }
                else
                {
                    // The loading panel stays visible to show this message.
                    loadingText.text = "No scores found.\nHave you made it further than all your friends?";
                }
                highscoresContainer.gameObject.SetActive(true);
            });
        }
        else
        {
            loginElement.SetActive(true);
            loadingText.transform.parent.gameObject.SetActive(false);
            highscoresContainer.gameObject.SetActive(false);

            // Without a login, only the given score is shown.
            scoreLabel.text = score.ToString();
        }
    }
    #endregion

    #region Private Functions
    private IEnumerator CR_WaitThenDisableText(GameObject textToDisable)
    {
        yield return new WaitForSeconds(1.5f);
        textToDisable.SetActive(false);
    }

    private IEnumerator CR_LoadHighScore(HighscoreListItem item, LeaderboardEntry entry, Leaderboard leaderboard)
    {
        // Checks each frame until the entry's user has loaded, so the row gets the picture and
        // name.
        yield return new WaitUntil(() => { return entry.user.HasLoaded; });
        item.Init(entry.user.playfabID, entry.user.picture, entry.place, entry.user.fullname, entry.score);
    }
    #endregion

    public void Login()
    {
        // Closes whichever modal is current before opening the login screen.
        MonoSingleton<UIManager>.Instance.ScreenManager.CurrentModal.CloseSelf();
        MonoSingleton<UIManager>.Instance.LoginScreen.OpenSelf();
    }
}
