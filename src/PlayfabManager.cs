using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using MivoNor.Utils;
using Newtonsoft.Json;

public class PlayfabManager : MonoSingleton<PlayfabManager>
{
    [Header("Debugging")]
    [SerializeField]
    private bool isDebugging;

    [Header("Settings")]
    [SerializeField]
    private string playfabTitleId = "YOUR_TITLE_ID";
    [SerializeField]
    private int leaderboardResults = 50;

    private PlayBookUser currentUser;
    public PlayBookUser CurrentUser
    {
        get { return currentUser; }
    }

    public bool IsLoggedIn
    {
        get { return (CurrentUser != null); }
    }

    private bool isUserNew;
    public bool IsUserNew
    {
        // Reading this clears the flag, so only the first caller after login sees true.
        get { bool returnVar = isUserNew; isUserNew = false; return returnVar; }
    }

    private bool replaceAvailable;

    private Dictionary<string, Dictionary<string, string>> remoteData;

    public const string LEVEL_PROGRESS_STAT_NAME = "LevelProgress";
    private const string LEVEL_STAT_PREFIX = "ScoreLevel";
    private const string BEST_WORD_SCORE_STAT_NAME = "BestWordScore";
    private const string TOTAL_WORDS_STAT_NAME = "TotalWords";

    private Dictionary<string, List<int>> friendCharacterData = new Dictionary<string, List<int>>();

    private Action<bool> loginOnComplete;

    private TextMeshProUGUI statusText;

    protected override void Init()
    {
        PlayFabSettings.TitleId = playfabTitleId;
    }

    protected void OnDestroy()
    {
        SaveManager.OnSave -= SaveUserData;
    }

    /// <summary>
    /// Logs user into facebook, then Playfab with facebook token
    /// </summary>
    public void Login(TextMeshProUGUI statusText, Action<bool> onComplete)
    {
        loginOnComplete = onComplete;
        this.statusText = statusText;

        if (FacebookManager.Instance.IsLoggedIn)
        {
            PlayfabLogin();
        }
        else
        {
            statusText.text = "Logging into facebook...";
            FacebookManager.Instance.Login((success, message) =>
            {
                if (success)
                {
                    PlayfabLogin();
                }
                else
                {
                    statusText.text = "Error logging into Facebook.";
                    Debug.LogError("[PlayfabManager]::Facebook login error: " + message);
                    onComplete(success);
                }
            });
        }
    }

    private void PlayfabLogin()
    {
        GetPlayerCombinedInfoRequestParams infoRequestParameters = new GetPlayerCombinedInfoRequestParams()
        {
            GetUserAccountInfo = true
        };

        LoginWithFacebookRequest request = new LoginWithFacebookRequest()
        {
            AccessToken = FacebookManager.Instance.AccessTokenString,
            CreateAccount = true,
            InfoRequestParameters = infoRequestParameters
        };

        PlayFabClientAPI.LoginWithFacebook(request, LoginSuccess, LoginFailure);
    }

    private void LoginSuccess(LoginResult result)
    {
        if (statusText != null)
            statusText.text = "Login Success.";

        if (isDebugging)
        {
            Debug.Log("[PlayfabManager]::Login Success.");
        }

        // Captured before the new-user stat write so later readers of IsUserNew see the result of
        // this login.
        isUserNew = result.NewlyCreated;

        currentUser = new PlayBookUser(result.PlayFabId, result.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId);

        if (isUserNew)
        {
            // Forced so that a fresh account starts with level progress 1 whatever the server
            // holds.
            SetLeaderboardValue(LEVEL_PROGRESS_STAT_NAME, 1, true);
        }

        // Subscribed only after login succeeds so saves are not pushed without a PlayFab session.
        // Logout removes it again; removing it first drops one left by a login whose data fetch
        // failed, so a login holds one subscription.
        SaveManager.OnSave -= SaveUserData;
        SaveManager.OnSave += SaveUserData;

        // The login callback is not raised here; CR_LoadUserData finishes the login by calling
        // loginOnComplete.
        StartCoroutine(CR_LoadUserData());
    }

    private void LoginFailure(PlayFabError error)
    {
        if (statusText != null)
            statusText.text = "Error logging into Facebook.";

        Debug.LogError("[PlayfabManager]::Playfab login error: " + error.ErrorMessage);
        loginOnComplete(false);
    }

    public void Logout()
    {
        FacebookManager.Instance.Logout();
        currentUser = null;
        SaveManager.OnSave -= SaveUserData;
    }

    #region Get leaderboards

    /// <summary>
    /// Get the leaderboard of levels completed
    /// </summary>
    /// <param name="onComplete"></param>
    public void GetFriendsLevelProgress(Action<Leaderboard> onComplete)
    {
        GetFriendsLeaderboardByID(LEVEL_PROGRESS_STAT_NAME, onComplete);
    }

    /// <summary>
    /// Get the leaderboard of best words scores
    /// </summary>
    /// <param name="onComplete"></param>
    public void GetFriendsBestWordScore(Action<Leaderboard> onComplete)
    {
        GetFriendsLeaderboardByID(BEST_WORD_SCORE_STAT_NAME, onComplete);
    }

    /// <summary>
    /// Get the leaderboard of total words scores
    /// </summary>
    /// <param name="onComplete"></param>
    public void GetFriendsTotalWords(Action<Leaderboard> onComplete)
    {
        GetFriendsLeaderboardByID(TOTAL_WORDS_STAT_NAME, onComplete);
    }

    /// <summary>
    /// Get the leaderboard for the level matching the given levelID
    /// </summary>
    /// <param name="levelID"></param>
    /// <param name="onComplete"></param>
    public void GetFriendsLeaderboard(int levelID, Action<Leaderboard> onComplete)
    {
        GetFriendsLeaderboardByID(LEVEL_STAT_PREFIX + levelID.ToString(), onComplete);
    }

    /// <summary>
    /// Get the furthest level leaderboard for friends
    /// </summary>
    /// <param name="leaderboardID">The leaderboard ID to query</param>
    private void GetFriendsLeaderboardByID(string leaderboardID, Action<Leaderboard> onComplete)
    {
        PlayerProfileViewConstraints viewContraints = new PlayerProfileViewConstraints()
        {
            ShowLinkedAccounts = true
        };

        GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest()
        {
            IncludeFacebookFriends = true,
            MaxResultsCount = leaderboardResults,
            ProfileConstraints = viewContraints,
            StatisticName = leaderboardID
        };

        PlayFabClientAPI.GetFriendLeaderboard(
            request,
            (successResult) =>
            {
                Leaderboard leaderboard = GetLeaderboard(successResult.Leaderboard, leaderboardID);

                // Wait for ID to load
                StartCoroutine(CR_WaitForLoad(() => leaderboard.entries.All(e => e.user.HasLoaded), () =>
                {
                    onComplete(leaderboard);
                }));
            },
            (error) =>
            {
                GetLeaderboardError(error);

                // An empty board ends the caller's wait for scores.
                onComplete(new Leaderboard(leaderboardID));
            },
            onComplete);
    }

    /// <summary>
    /// Get the level leaderboard for the initially logged in user
    /// </summary>
    /// <param name="onComplete"></param>
    private void GetGlobalLeaderboard(string leaderboardID, Action<Leaderboard> onComplete)
    {
        PlayerProfileViewConstraints viewContraints = new PlayerProfileViewConstraints()
        {
            ShowLinkedAccounts = true
        };

        GetLeaderboardRequest request = new GetLeaderboardRequest()
        {
            MaxResultsCount = leaderboardResults,
            ProfileConstraints = viewContraints,
            StatisticName = leaderboardID
        };

        PlayFabClientAPI.GetLeaderboard(request, (successResult) =>
        {
            Leaderboard combinedLeaderboard = GetLeaderboard(successResult.Leaderboard, leaderboardID);

            // Get leaderboard around player
            GetLeaderboardAroundPlayerRequest localRequest = new GetLeaderboardAroundPlayerRequest()
            {
                MaxResultsCount = leaderboardResults,
                ProfileConstraints = viewContraints,
                StatisticName = leaderboardID
            };

            PlayFabClientAPI.GetLeaderboardAroundPlayer(
                localRequest,
                (localSuccessResult) =>
                {
                    Leaderboard leaderboard = GetLeaderboard(localSuccessResult.Leaderboard, leaderboardID);

                    // Primary leaderboard already loaded data for entries
                    combinedLeaderboard.entries.AddRange(leaderboard.entries);
                },
                GetLeaderboardError);
        },
        GetLeaderboardError);
    }

    /// <summary>
    /// Get manager leaderboard from a playfab leaderboard
    /// </summary>
    /// <param name="playfabLeaderboard"></param>
    /// <param name="leaderboardID">The statistic the leaderboard came from</param>
    /// <returns></returns>
    private Leaderboard GetLeaderboard(List<PlayerLeaderboardEntry> playfabLeaderboard, string leaderboardID)
    {
        Leaderboard result = new Leaderboard(leaderboardID);

        for (int i = 0; i < playfabLeaderboard.Count; i++)
        {
            // Each entry must have a linked Facebook account; Find returns null otherwise and
            // reading PlatformUserId then throws.
            string facebookID = playfabLeaderboard[i].Profile.LinkedAccounts.Find(a => a.Platform == LoginIdentityProvider.Facebook).PlatformUserId;

            PlayBookUser user = new PlayBookUser(playfabLeaderboard[i].PlayFabId, facebookID);
            LeaderboardEntry entry = new LeaderboardEntry() { user = user, place = playfabLeaderboard[i].Position, score = playfabLeaderboard[i].StatValue };

            result.entries.Add(entry);
        }

        return result;
    }

    /// <summary>
    /// Triggers with a leaderboard get error
    /// </summary>
    /// <param name="error"></param>
    private void GetLeaderboardError(PlayFabError error)
    {
        Debug.LogError("[PlayfabManager]::The following error occurred: " + error.ErrorMessage);
    }

    /// <summary>
    /// Waits for a condition to be true
    /// </summary>
    /// <param name="condition"></param>
    /// <param name="onLoaded"></param>
    /// <returns></returns>
    private IEnumerator CR_WaitForLoad(Func<bool> condition, Action onLoaded)
    {
        yield return new WaitUntil(condition);
        onLoaded();
    }
    #endregion

    #region Encode / Decode best word score for leaderboards
    /// <summary>
    /// Encode a word id into a leaderboard score.
    /// 
    /// X amount to represent the score
    /// 
    /// Then 6 digits to represent a given word ID
    /// </summary>
    /// <param name="wordID"></param>
    /// <returns></returns>
    private int EncodeBestWord(int wordID, int score)
    {
        // Example: score 42 and word 1234 give "42" + "001234" = "42001234". Convert.ToInt32
        // throws OverflowException once the joined digits pass int.MaxValue, so a score above 2146
        // always throws.
        string buildString = score.ToString() + wordID.ToString("D6");
        return Convert.ToInt32(buildString);
    }

    /// <summary>
    /// Decodes a leaderboard score into a word/score pairing where x = wordID, y = score.
    /// If no word ID is found in the leaderboard string, x will = -1
    /// </summary>
    /// <param name="leaderboardEntry"></param>
    /// <returns></returns>
    public Vector2 DecodeBestWord(int leaderboardEntry)
    {
        // Inverse of EncodeBestWord: 42001234 splits into word 1234 (x) and score 42 (y). A value
        // of 6 digits or fewer has no room for a word ID, so x is -1 and the whole value is the
        // score.
        Vector2 wordScorePair = new Vector2();
        string stringValue = leaderboardEntry.ToString();
        // Word ID is appended to the score, extract by reading from last 6 charaters.
        if (stringValue.Length > 6)
        {
            string wordID = stringValue.Substring(stringValue.Length - 6, 6);
            string score = stringValue.Substring(0, stringValue.Length - 6);

            wordScorePair.x = System.Convert.ToSingle(wordID);
            wordScorePair.y = System.Convert.ToSingle(score);
        }
        else
        {
            wordScorePair.x = -1f;
            wordScorePair.y = leaderboardEntry;
        }

        return wordScorePair;
    }
    #endregion

    #region Update leaderboards

    /// <summary>
    /// Set the leaderboard score for the given level_id
    /// </summary>
    /// <param name="levelID"></param>
    public void SetLevelLeaderboardScore(int levelID, int value)
    {
        SetLeaderboardValue(LEVEL_STAT_PREFIX + levelID.ToString(), value, false);
    }

    /// <summary>
    /// Set the best word score leaderboard value
    /// </summary>
    /// <param name="wordID"></param>
    /// <param name="score"></param>
    public void SetBestWordScoreLeaderboard(int wordID, int score)
    {
        // A word missing from the dictionary (ID -1) cannot be encoded, so it is not reported.
        if (wordID < 0)
            return;
        SetLeaderboardValue(BEST_WORD_SCORE_STAT_NAME, EncodeBestWord(wordID, score), false);
    }

    /// <summary>
    /// Set the total word leaderboard value
    /// </summary>
    /// <param name="totalWords"></param>
    public void SetTotalWordsLeaderboard(int totalWords)
    {
        SetLeaderboardValue(TOTAL_WORDS_STAT_NAME, totalWords, false);
    }

    /// <summary>
    /// Sets the value for a given leaderboard
    /// </summary>
    /// <param name="leaderboardName"></param>
    /// <param name="value"></param>
    /// <param name="forceApply"></param>
    public void SetLeaderboardValue(string leaderboardName, int value, bool forceApply, Action<bool, string> onComplete = null)
    {
        if (!IsLoggedIn)
        {
            return;
        }

        // Get the value of the given leaderboard
        GetPlayerStatisticsRequest getRequest = new GetPlayerStatisticsRequest()
        {
            StatisticNames = new List<string>() { leaderboardName }
        };

        PlayFabClientAPI.GetPlayerStatistics(getRequest, (getSuccess) =>
        {
            // No statistics from the server means there is nothing to compare against, so the
            // value is written.
            if (!forceApply && getSuccess.Statistics == null)
            {
                forceApply = true;
            }
            else
            {
                StatisticValue stat = getSuccess.Statistics == null ? null : getSuccess.Statistics.Find((s) => s.StatisticName == leaderboardName);

                if (!forceApply)
                {
                    // Only update if higher or there is no value
                    if ((stat != null && value > stat.Value) || stat == null)
                    {
                        forceApply = true;
                    }
                }
            }

            if (forceApply)
            {
                // Update the statistic value
                List<StatisticUpdate> update = new List<StatisticUpdate>()
                {
                    new StatisticUpdate() { StatisticName = leaderboardName, Value = value }
                };

                UpdatePlayerStatisticsRequest updateRequest = new UpdatePlayerStatisticsRequest()
                {
                    Statistics = update
                };

                PlayFabClientAPI.UpdatePlayerStatistics(updateRequest,
                    (updateSuccess) =>
                    {
                        if (onComplete != null)
                            onComplete(true, "Update statistic success");
                    },
                    (updateError) =>
                    {
                        Debug.LogError("[PlayfabManager]::Failed to update statistics: " + leaderboardName + ". Message: " + updateError.ErrorMessage + ". Retrying.");
                        // The first failure starts the retry chain at count 0, so an update is
                        // tried at most five times in all.
                        RetryStatisticUpdate(updateRequest, 0, leaderboardName, onComplete);
                    });
            }
            else if (onComplete != null)
            {
                onComplete(true, "Existing value higher");
            }
        }, (getError) =>
        {
            Debug.LogError("[PlayfabManager]::Failed to get statistics: " + leaderboardName + ". Message: " + getError.ErrorMessage);
            if (onComplete != null)
                onComplete(false, "Failed to update statistic");
        });
    }

    /// <summary>
    /// Retries a statistic update until the retry count reaches three
    /// </summary>
    /// <param name="request">The statistic update request</param>
    /// <param name="retryCount"></param>
    /// <param name="leaderboardName"></param>
    private void RetryStatisticUpdate(UpdatePlayerStatisticsRequest request, int retryCount, string leaderboardName, Action<bool, string> onComplete = null)
    {
        PlayFabClientAPI.UpdatePlayerStatistics(request,
            (updateSuccess) =>
            {
                if (onComplete != null)
                    onComplete(true, "Update statistic success");
            },
            (updateError) =>
            {
                // Counts 0 to 3 retry again; the fifth failure reports false to the caller.
                if (retryCount < 3)
                {
                    Debug.LogError("[PlayfabManager]::Failed to update statistics: " + leaderboardName + ". Message: " + updateError.ErrorMessage + ". Retrying.");
                    RetryStatisticUpdate(request, ++retryCount, leaderboardName, onComplete);
                }
                else
                {
                    Debug.LogError("[PlayfabManager]::Failed to update statistics: " + leaderboardName + ". Message: " + updateError.ErrorMessage);
                    if(onComplete != null)
                        onComplete(false, "Failed to update statistic");
                }
            });
    }
    #endregion

    /// <summary>
    /// Clears all statistics for the current user
    /// </summary>
    public void ClearAllLeaderboardsForUser(Action<bool, string> onComplete)
    {
        if (!IsLoggedIn)
        {
            // Reports success when not logged in, because there is no online data to clear.
            onComplete(true, "Not logged in");
            return;
        }

        GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest();

        int callsReturned = 0;
        bool totalSuccess = true;

        PlayFabClientAPI.GetPlayerStatistics(
            request,
            (successCallback) =>
            {
                // With no statistics there is nothing to reset.
                if (successCallback.Statistics.Count == 0)
                {
                    onComplete(true, "Leaderboards Reset");
                }

                for (int i = 0; i < successCallback.Statistics.Count; i++)
                {
                    // Leaderboards must be greater than 0, level progress must be at least 1
                    int resetVal = 0;
                    if (successCallback.Statistics[i].StatisticName == LEVEL_PROGRESS_STAT_NAME)
                    {
                        resetVal = 1;
                    }

                    SetLeaderboardValue(successCallback.Statistics[i].StatisticName, resetVal, true, (success, message) =>
                    {
                        callsReturned++;

                        if (!success)
                        {
                            totalSuccess = false;
                        }

                        // onComplete fires only once every per-statistic call has reported back.
                        if (callsReturned == successCallback.Statistics.Count)
                        {
                            if (totalSuccess)
                            {
                                onComplete(true, "Leaderboards Reset");
                            }
                            else
                            {
                                onComplete(false, "Failed to reset leaderboard entries");
                            }
                        }
                    });
                }
            },
            (errorCallback) =>
            {
                Debug.LogError("[PlayfabManager]::ClearAllLeaderboardsForUser error message: " + errorCallback.ErrorMessage);
                onComplete(false, "Unable to reset online data");
            });
    }

    #region Get/set data

    /// <summary>
    /// Sets this users character data in playfab
    /// </summary>
    public void SetUserCharacterData()
    {
        if (IsLoggedIn)
        {
            // Update friend cache
            if(friendCharacterData != null && currentUser != null && friendCharacterData.ContainsKey(currentUser.playfabID))
            {
                friendCharacterData[currentUser.playfabID] = new List<int>() { CharacterManager.Instance.SavedCharacterIndex, CharacterManager.Instance.SavedCostumeIndex };
            }

            UpdateUserDataRequest request = new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>()
                {
                    { "character", CharacterManager.Instance.SavedCharacterIndex.ToString() },
                    { "costume", CharacterManager.Instance.SavedCostumeIndex.ToString() }
                },
                Permission = UserDataPermission.Public
            };

            PlayFabClientAPI.UpdateUserData(request,
                (successCallback) =>
                {
                    if(isDebugging)
                    {
                        Debug.Log("[PlayfabManager]::Character data updated successfully. Version: " + successCallback.DataVersion);
                    }
                }, 
                (errorCallback) =>
                {
                    Debug.LogError("[PlayfabManager]::Failed to update character data. Message: " + errorCallback.ErrorMessage);
                }); 
        }
    }

    public void ResetFriendDataCache()
    {
        friendCharacterData = new Dictionary<string, List<int>>();
    }

    /// <summary>
    /// Returns [character, costume], defaulting each to 0 when absent. Results are cached per
    /// player until ResetFriendDataCache.
    /// </summary>
    public void GetUserCharacterData(string playerId, Action<List<int>> onComplete)
    {
        // A cached hit returns the same list instance that is stored, so callers that change it
        // change the cache.
        if(friendCharacterData.ContainsKey(playerId))
        {
            onComplete(friendCharacterData[playerId]);
            return;
        }

        List<int> data = new List<int>();

        PlayFabClientAPI.GetUserData(new GetUserDataRequest()
        {
            PlayFabId = playerId,
            Keys = null
        }, (result) =>
        {

            if (result.Data == null)
            {
                data = new List<int>() { 0, 0 };
            }
            else
            {
                if (result.Data.ContainsKey("character"))
                {
                    data.Add(System.Convert.ToInt32(result.Data["character"].Value));
                }
                else
                {
                    data.Add(0);
                }

                if (result.Data.ContainsKey("costume"))
                {
                    data.Add(System.Convert.ToInt32(result.Data["costume"].Value));
                }
                else
                {
                    data.Add(0);
                }
            }

            // Checked again because another request for the same player may have filled the cache
            // while this one was pending.
            if(!friendCharacterData.ContainsKey(playerId))
            {
                friendCharacterData.Add(playerId, data);
            }

            onComplete(data);

        }, (error) =>
        {
            Debug.Log("Error retrieving user data: " + error.GenerateErrorReport());
            // Errors are not cached, so a later call asks the server again.
            data = new List<int>() { 0, 0 };
            onComplete(data);
        });
    }

    /// <summary>
    /// Sets json data for this user
    /// </summary>
    public void SaveUserData(string saveData)
    {
        // Sent without a permission setting, unlike the public character data.
        UpdateUserDataRequest request = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
            {
                { "SaveData", saveData }
            }
        };

        PlayFabClientAPI.UpdateUserData(request,
        (successCallback) =>
        {
            if (isDebugging)
            {
                Debug.Log("[PlayfabManager]::User data updated successfully. Version: " + successCallback.DataVersion);
            }
        },
        (errorCallback) =>
        {
            Debug.LogError("[PlayfabManager]::Failed to update user data. Message: " + errorCallback.ErrorMessage);
        });
    }

    /// <summary>
    /// Loads user data and passes the data back to the save manager
    /// </summary>
    private IEnumerator CR_LoadUserData()
    {
        if (statusText != null)
            statusText.text = "Getting save data...";

        // Wait for data chache to load before calling
        yield return new WaitUntil(() => { return SaveManager.Instance.IsLoadComplete; });

        GetUserDataRequest request = new GetUserDataRequest()
        {
            Keys = new List<string>()
            {
                "SaveData"
            }
        };

        PlayFabClientAPI.GetUserData(request, (success) =>
        {
            StartCoroutine(CR_LoadUserDataSuccess(success));
        }, (error) =>
        {
            if (statusText != null)
                statusText.text = "Error fetching save data.";

            Debug.LogError("[PlayfabManager]::Playfab failed to get user data. Message: " + error.ErrorMessage);
            loginOnComplete(false);
        });
    }

    private IEnumerator CR_LoadUserDataSuccess(GetUserDataResult result)
    {
        if (statusText != null)
            statusText.text = "Found save data";

        // Waits one frame so the status text change can render before the blocking waits below.
        yield return new WaitForEndOfFrame();

        // Wait for save manager and others to be loaded
        yield return new WaitUntil(() =>
        {
            // HighestUnlockedLevel is read for the comparison, so it must be non-null before
            // continuing, not just the managers.
            return SaveManager.Instance != null && LevelManager.Instance != null && UIManager.Instance != null && LevelManager.Instance.HighestUnlockedLevel != null;
        });

        bool overwrite = false;

        // The false assignment above is always replaced here, so a prompt depends only on the
        // remote level comparison below.
        overwrite = true;

        // Check if server progress is further than local, prompt to overwrite
        DateTime localDataTimestamp = SaveManager.Instance.MetaData != null ? SaveManager.Instance.MetaData.SaveTime : DateTime.MinValue;

        // Without a cloud save the local data stays and login completes with no prompt.
        if (result.Data.ContainsKey("SaveData"))
        {
            // Deserialize remote save data
            string remoteSaveDataString = result.Data["SaveData"].Value;

            Dictionary<string, Dictionary<string, string>> remoteSaveData = new Dictionary<string, Dictionary<string, string>>();
            remoteSaveData = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(remoteSaveDataString);

            DateTime remoteDataTimestamp = DateTime.MinValue;

            // The remote timestamp stays DateTime.MinValue when no local metadata exists, and the
            // dialog then shows that value.
            if (SaveManager.Instance.MetaData != null)
            {
                remoteDataTimestamp = SaveManager.Instance.MetaData.ExtractDateTime(remoteSaveData);
            }

            int remoteHighest = LevelManager.Instance.ExtractHighestLevel(remoteSaveData);

            // A prompt appears only when the cloud save has strictly more levels unlocked; an
            // equal or lower remote level keeps local data silently.
            if (remoteHighest <= LevelManager.Instance.HighestUnlockedLevel.LevelNumber)
            {
                overwrite = false;
            }

            // Overwrite save data
            if (overwrite)
            {
                if (isDebugging)
                {
                    Debug.Log("[PlayfabManager]::Replacing save data with cloud data.");
                }

                // Collect display data for conflict dialog
                string remoteDataString = string.Format("Level {0}, {1}", remoteHighest, remoteDataTimestamp.ToString("dd/MM/yyyy hh:mm tt"));
                string localDataString = string.Format("Level {0}, {1}", LevelManager.Instance.HighestUnlockedLevel.LevelNumber, localDataTimestamp.ToString("dd/MM/yyyy hh:mm tt"));

                // Prompt user for choice
                UIManager.Instance.SaveConflictModal.Init(remoteDataString, localDataString, remoteSaveData);

                // Wait for user to open prompt
                yield return new WaitUntil(() => UIManager.Instance.ScreenManager.CurrentModal == UIManager.Instance.SaveConflictModal);

                // Wait for user to make a choice
                yield return new WaitWhile(() => UIManager.Instance.ScreenManager.CurrentModal == UIManager.Instance.SaveConflictModal);
            }
        }

        if (statusText != null)
            statusText.text = "Ready.";

        loginOnComplete(true);
    }
    #endregion
}
