/*
 * Drives the level map screen: it shows the coin total, the rewarded-video countdown, the word of
 * the day and the friend markers, and places the character on the current level. LoadScreen is the
 * entry point. It finds the level buttons, refreshes their state, and either sets the character on
 * the highest unlocked level or flies it there from the previous one. After the flight,
 * CR_MoveOwlbert calls OpenInformativeModals, which opens the next pending unlock or prompt modal.
 * The unlock flags are set from outside through the public setters, and the modal code clears them
 * once it has shown them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AppAdvisory.Ads;
using MivoNor.Audio;
using MivoNor.Utils;
using Prime31;
using PlayFab.ClientModels;

#pragma warning disable 0649
public class LevelSelectScreen : MivoNor.UI.UIScreen {

	/// <summary>
	/// Places the character 22 units above the centre of a level button. Both the initial placement
	/// and the end point of the flight add this offset.
	/// </summary>
	private static Vector3 LEVEL_BUTTON_OFFSET = new Vector3(0, 22f, 0);

	[UnityEngine.Header("Character")]
	[SerializeField]
	private CharacterOccurance characterOccurance;
	[SerializeField]
	private AnimationCurve flyCurve;
	[SerializeField]
	private float flySpeed = 1f;

	[UnityEngine.Header("References")]
	[SerializeField]
	private ScrollRect levelSelectScroll;
	[SerializeField]
	private ScrollToItem scrollToItems;
	[SerializeField]
	private GameObject levelContainer;
	public Transform coinsContainer;
	[SerializeField]
	private TextMeshProUGUI coinText;
	[SerializeField]
	private AnimationCurve lerpCurve;
	private List<LevelButton> allLevelButtons = new List<LevelButton>();
	[SerializeField]
	private GameObject achievementsBadge;
	[SerializeField]
	private TextMeshProUGUI achievementsBadgeLabel;
	[SerializeField]
	private RectTransform content;
	[SerializeField]
	private TextMeshProUGUI wordOfTheDayText;
	[SerializeField]
	private GameObject GameCompleteEgg;
	[SerializeField]
	private GameObject WOTDStrikethrough;
	[SerializeField]
	private ParticleAttractor coinsParticleAttractor;

	[SerializeField]
	private RectTransform dockRectTransform;
	/// <summary>
	/// The dock's anchored position on most devices. LoadScreen uses dockIPadPos instead when
	/// UIManager.IsIPadPro() is true.
	/// </summary>
	[SerializeField]
	private Vector2 dockDefaultPos = new Vector2(0, 320f);
	[SerializeField]
	private Vector2 dockIPadPos = new Vector2(0, 360f);

	[UnityEngine.Header("V4VC")]
	[SerializeField]
	private LoadingButton V4VCButton;
	[SerializeField]
	private TextMeshProUGUI timerText;
	[SerializeField]
	private ContentSizeFitter timerSizeFitter;
	[SerializeField]
	private RectTransform timerContent;
	/// <summary>
	/// The fixed width of the timer box while the countdown is showing. The size fitter is switched
	/// off during the countdown, so this width applies.
	/// </summary>
	[SerializeField]
	private float timerContentMinSize = 97.5f;

	[UnityEngine.Header("Sounds")]
	[SerializeField]
    private SoundHelper levelUnlockedSound;
    [SerializeField]
    private SoundHelper dockButtonTapSound;

	public delegate void ScrollDelegate(Vector2 normalizedScrollOffset);
	public event ScrollDelegate OnScroll = delegate { };

	[UnityEngine.Header("Debugging")] 
	[SerializeField]
	private bool forceGameComplete;

	private bool hasUnlockedNewLevel = false;
	public bool HasUnlockedNewLevel {
		get { return hasUnlockedNewLevel; }
        set { hasUnlockedNewLevel = value; }
	}

    private bool hasUnlockedNewTopic = false;
	public bool HasUnlockedNewTopic {
		get { return hasUnlockedNewTopic; }
		set { hasUnlockedNewTopic = value; }
	}

    private bool hasUnlockedNewCostume = false;
    private bool hasUnlockedNewCharacter = false;
    private Character newlyUnlockedCharacter;

    private bool shouldShowGameCompleteModal;
    private bool hasFinishedGame;

    /// <summary>
    /// Fills allLevelButtons lazily the first time it is read. Passing true to
    /// GetComponentsInChildren includes inactive buttons. LoadScreen does the same fill, so
    /// whichever runs first builds the list.
    /// </summary>
    public int LevelCount {
		get { 
			if(allLevelButtons.Count == 0) {
				allLevelButtons.AddRange(levelContainer.GetComponentsInChildren<LevelButton>(true));
			}
			return allLevelButtons.Count;
			}
	}
	public LoadingButton V4VCLoadingButton { get{ return V4VCButton; } }
    public ParticleAttractor CoinsParticleAttractor { get { return coinsParticleAttractor; } }

	/// <summary>
	/// Subscribes to the scroll and coin events here, and OnDisable removes both. This keeps a
	/// hidden screen from reacting to either event.
	/// </summary>
	protected override void OnEnable() {
		base.OnEnable();
		if (!AdsManager.Instance.IsReadyRewardedVideo()) {
			AdsManager.Instance.CacheAllRewardedVideo();
		}
		levelSelectScroll.onValueChanged.AddListener(ScrollRect_OnScroll);
		GameManager.OnCoinsChanged += GameManager_OnCoinsChanged;
	}

	/// <summary>
	/// Uses the timer label's own text as state. "Free Coins!" marks that the free-coins block has
	/// already run, so the block runs once per expiry and not every frame.
	/// </summary>
	void Update() {
		if (RewardsManager.Instance.CurrentRewardWaitTime <= 0) {
			if (timerText.text != "Free Coins!") {//this will prevent this block from being run every time
				AdsManager.Instance.CacheAllRewardedVideo();
				timerSizeFitter.enabled = true;
				V4VCButton.interactable = true;
				timerText.text = "Free Coins!";
			}
		} else {
			// On the first counting frame after the free state, only the button is disabled and
			// the fitter keeps its size. From the next frame on, the fitter is off and the box is
			// pinned to timerContentMinSize.
			if(timerText.text == "Free Coins!") {
				V4VCButton.interactable = false;
			} else {
				timerSizeFitter.enabled = false;
				timerContent.sizeDelta = new Vector2(timerContentMinSize, timerContent.sizeDelta.y);
			}
			// Splits the remaining seconds into minutes and seconds. For example, 125.7 gives 2
			// minutes and floor(125.7 - 120) = 5 seconds, which is shown as "02:05".
			int minutes = Mathf.FloorToInt(RewardsManager.Instance.CurrentRewardWaitTime / 60f);
			int seconds = Mathf.FloorToInt(RewardsManager.Instance.CurrentRewardWaitTime - minutes * 60);
			timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
		}
	}

	protected void OnDisable() {
		levelSelectScroll.onValueChanged.RemoveListener(ScrollRect_OnScroll);
		GameManager.OnCoinsChanged -= GameManager_OnCoinsChanged;
	}

	private void GameManager_OnCoinsChanged(int oldCoins, int newCoins) {
		StartCoroutine(CR_UpdateCoins(newCoins - oldCoins));
	}

	/// <summary>
	/// Rebuilds the starting value from the current total minus the delta. For example, with 150
	/// coins now and a delta of 50, the label counts from 100 to 150 along lerpCurve. The last line
	/// sets the exact final value, in case the loop stops short of the curve's end.
	/// </summary>
	private IEnumerator CR_UpdateCoins(int coinDelta) {
		int startCoins = GameManager.Instance.Coins - coinDelta;
		int endCoins = GameManager.Instance.Coins;
		float duration = UnityUtils.GetCurveTime(lerpCurve);
		for (float t = 0; t < duration; t += Time.deltaTime) {
			coinText.text = ((int)Mathf.Lerp(startCoins, endCoins, lerpCurve.Evaluate(t))).ToString("N0");
			yield return new WaitForEndOfFrame();
		}
		coinText.text = endCoins.ToString("N0");
		yield return null;
	}

	private void ScrollRect_OnScroll(Vector2 normalizedScrollOffset) {
		OnScroll(normalizedScrollOffset);
	}

	public void LoadScreen(bool scrollToPos = false) {

		// The whole load, including OpenSelf, is skipped when CheckDailyReward returns true.
		if (!RewardsManager.Instance.CheckDailyReward()) {

            if (allLevelButtons.Count == 0) {
                allLevelButtons.AddRange(levelContainer.GetComponentsInChildren<LevelButton>(true));
            }

			coinText.text = GameManager.Instance.Coins.ToString("N0");

			wordOfTheDayText.text = WordManager.NoWordOfTheDay;

			LevelManager.Instance.UpdateTopicsAchievement();

			dockRectTransform.anchoredPosition = UIManager.IsIPadPro() ? dockIPadPos : dockDefaultPos;

			GameManager.Instance.Game.InGameBGGO.SetActive(false);
		
			OpenSelf();

			LoadFriendProgress();

			StartCoroutine(CR_WaitForWordOfTheDay());

			// hasFinishedGame stays true only if every level is either complete or skipped. A
			// single pending level turns it false.
			hasFinishedGame = true;
			foreach (Level level in LevelManager.Instance.Levels) {
				if(!level.IsComplete && !level.IsSkipped) {
					hasFinishedGame = false;
				}
			}
			GameCompleteEgg.SetActive(hasFinishedGame);

			// If the highest unlocked level is already complete and levels remain, the next one is
			// unlocked. This happens before UpdateButtons so the buttons reflect the unlock.
			if(LevelManager.Instance.HighestUnlockedLevel.IsComplete && !hasFinishedGame) {
				LevelManager.Instance.UnlockNextLevel(false);
			}

			UpdateButtons();

			foreach (LevelButton lvlButton in allLevelButtons) {
				if (lvlButton.LevelID == LevelManager.Instance.HighestUnlockedLevel.LevelNumber) {
					if (hasUnlockedNewLevel) {
						// Treats the list as ordered so that level N sits at index N-1. When level
						// 5 has just been unlocked, the character starts at index 3 (level 4's
						// button) and flies to level 5.
						characterOccurance.transform.localPosition = allLevelButtons[lvlButton.LevelID - 2].gameObject.GetComponent<RectTransform>().localPosition + LEVEL_BUTTON_OFFSET;
						allLevelButtons[lvlButton.LevelID - 2].UnsetCurrentLevel();
						ScrollToLevelButton(lvlButton, true);
						StartCoroutine(CR_MoveOwlbert(lvlButton));
						lvlButton.PlayCurrentLevelAnimation(true);
						hasUnlockedNewLevel = false;
						levelUnlockedSound.Play();
                    } else {
						if (scrollToPos) {
							ScrollToLevelButton(lvlButton, true);
						}
						characterOccurance.transform.localPosition = lvlButton.gameObject.GetComponent<RectTransform>().localPosition + LEVEL_BUTTON_OFFSET;
						lvlButton.PlayCurrentLevelAnimation(false);
					}
					break;
				}
			}

			// When a costume was unlocked, the game-complete modal is opened from the costume
			// modal's callback. This makes the two modals show in sequence, and the flags are
			// cleared only then.
			if (shouldShowGameCompleteModal || forceGameComplete) {
				CostumeData newUnlockedCostume = CharacterManager.Instance.CheckForNewUnlockedCostume();
				hasUnlockedNewCostume = (newUnlockedCostume != null);
				if (hasUnlockedNewCostume) {
					CharacterManager.Instance.UnlockCostume(newUnlockedCostume, false);
					UIManager.Instance.CostumeUnlockedModal.Load(newUnlockedCostume, delegate {
						UIManager.Instance.GameCompleteModal.OpenSelf(true);
						hasUnlockedNewCostume = false;
						shouldShowGameCompleteModal = false;
						forceGameComplete = false;
					});
				} else {
					UIManager.Instance.GameCompleteModal.OpenSelf(true);
					shouldShowGameCompleteModal = false;
					forceGameComplete = false;
				}
			}

			UpdateAchievementsBadge();

			ShowDock();

		}
	}

	/// <summary>
	/// Flags the modal only on the change from unfinished to finished, so calling this again later
	/// does not show it a second time.
	/// </summary>
	public void CompleteGame() {
		if(!hasFinishedGame) {
			shouldShowGameCompleteModal = true;
		}
		hasFinishedGame = true;
	}

	/// <summary>
	/// Clears every button's friend markers first, so stale markers are gone even when the user is
	/// not logged in or the request returns nothing.
	/// </summary>
	public void LoadFriendProgress() {
        //Reset the friend progress
		allLevelButtons.ForEach(b => b.AddFriendProgress(null));
		if (MonoSingleton<FacebookManager>.Instance.IsLoggedIn) {
			MonoSingleton<PlayfabManager>.Instance.GetFriendsLevelProgress(leaderboard => {
				// Groups the friends by leaderboard score, which is used as a level number. Each
				// group is then handed to the button at score - 1, and scores outside the button
				// range are ignored.
				Dictionary<int, List<PlayBookUser>> activeFriends = new Dictionary<int, List<PlayBookUser>>();
				for (int i = 0; i < leaderboard.entries.Count; i++) {
					if(!activeFriends.ContainsKey(leaderboard.entries[i].score)) {
						activeFriends.Add(leaderboard.entries[i].score, new List<PlayBookUser>() { leaderboard.entries[i].user });
					} else {
						activeFriends[leaderboard.entries[i].score].Add(leaderboard.entries[i].user);
					}
				}
				foreach (KeyValuePair<int, List<PlayBookUser>> pair in activeFriends) {
					if (allLevelButtons.Count > pair.Key - 1 && pair.Key - 1 >= 0) {
						allLevelButtons[pair.Key - 1].AddFriendProgress(pair.Value);
					}
				}
			});
		}
	}

	public void UpdateCharacter() {
		characterOccurance.SetCurrentCharacter();
	}

	public void SetNewUnlockedCharacter(Character newCharacter) {
		hasUnlockedNewCharacter = true;
		newlyUnlockedCharacter = newCharacter;
	}

	public void UpdateAchievementsBadge() {
		StartCoroutine(CR_WaitForAchievementsClosed());
	}

	public void ShowDock() {
		_animator.SetBool("IsDockVisible", true);
	}

	public void HideDock() {
		_animator.SetBool("IsDockVisible", false);
	}

	public void PlayVideoForVC() {
		RewardsManager.Instance.PlayRewardVideo();
	}

	public void OpenGameCompleteModal() {
		UIManager.Instance.GameCompleteModal.OpenSelf(true);
	}

	public void OpenCoinStore() {
		UIManager.Instance.StoreModal.Init(false);
	}

	public void OpenPowerUpsStore() {
		UIManager.Instance.StoreModal.Init(true);
        dockButtonTapSound.Play();
    }

    public void OpenSettings() {
		UIManager.Instance.SettingsModal.OpenSelf(true);
        dockButtonTapSound.Play();
    }

    public void OpenWardrobe() {
		UIManager.Instance.WardrobeModal.OpenSelf(true);
        dockButtonTapSound.Play();
    }

    public void OpenMyWords() {
		UIManager.Instance.MyWordsModal.OpenSelf(true);
        dockButtonTapSound.Play();
    }

    public void OpenLeaderboards() {
		UIManager.Instance.LeaderboardsModal.InitLeaderboard();
        dockButtonTapSound.Play();
    }

    public void OpenAchievements() {
		UIManager.Instance.AchievementsModal.OpenSelf(true);
        dockButtonTapSound.Play();
    }

    public void OpenWordOfTheDay() {
        UIManager.Instance.WordOfTheDayModal.OpenFromLevelSelect();
    }

    private void ScrollToLevelButton(LevelButton level, bool keepScrollPos = false) {
		scrollToItems.CentreOnItem(level.gameObject.GetComponent<RectTransform>(), keepScrollPos);
	}

	/// <summary>
	/// Waits until a character exists, one more frame has passed, and no ad is showing, so the
	/// flight is not hidden behind an ad.
	/// </summary>
	IEnumerator CR_MoveOwlbert(LevelButton lvlButton) {
		yield return new WaitUntil(() => characterOccurance.CurrentCharacter != null);
		yield return new WaitForEndOfFrame();
        yield return new WaitWhile(() => AdsManager.Instance.IsShowingAd);
        // Copies only x and y, so the start point has z = 0.
        Vector3 oldPos = new Vector3(characterOccurance.transform.localPosition.x, characterOccurance.transform.localPosition.y);
        Vector3 newPos = lvlButton.transform.localPosition + LEVEL_BUTTON_OFFSET;
		characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigLevelFly");
		// t advances by deltaTime times flySpeed toward 1, so the flight takes about 1 / flySpeed
		// seconds. flyCurve shapes the motion between the two points.
		for (float t = 0f; t < 1f; t += Time.deltaTime * flySpeed) {
			Vector3 tempPos = Vector3.Lerp(oldPos, newPos, flyCurve.Evaluate(t));
            characterOccurance.transform.localPosition = tempPos;
			yield return new WaitForEndOfFrame();
		}
		// Fires the same trigger a second time when the character lands. The position is then
		// snapped to the exact target, in case the last curve step fell short of it.
		characterOccurance.CurrentCharacter.Animator.SetTrigger("TrigLevelFly");
		characterOccurance.transform.localPosition = newPos;
		OpenInformativeModals();
	}

    /// <summary>
    /// Opens at most one modal directly, chosen in this order: new character, new costume, new
    /// topic, rate-us, Facebook login. A costume modal chains to the topic modal through its
    /// callback when a topic is also pending.
    /// </summary>
    private void OpenInformativeModals() {
        if (hasUnlockedNewCharacter && CharacterManager.Instance.IsUsingCharacters) {
            UIManager.Instance.CharacterUnlockedModal.Load(newlyUnlockedCharacter);
            hasUnlockedNewCharacter = false;
        } else {
            CostumeData newUnlockedCostume = CharacterManager.Instance.CheckForNewUnlockedCostume();
            hasUnlockedNewCostume = (newUnlockedCostume != null);
            if (hasUnlockedNewCostume) {
                CharacterManager.Instance.UnlockCostume(newUnlockedCostume, false);
                if (hasUnlockedNewTopic) {
                    UIManager.Instance.CostumeUnlockedModal.Load(newUnlockedCostume, OpenNewTopicModal);
                } else {
                    UIManager.Instance.CostumeUnlockedModal.Load(newUnlockedCostume);
                }
            } else if (hasUnlockedNewTopic) {
                OpenNewTopicModal();
            } else if (LevelManager.Instance.ShouldShowRateUs()) {
                UIManager.Instance.RateThisAppModal.Show();
            } else if (LevelManager.Instance.ShouldShowFacebookPrompt()) {
                UIManager.Instance.LoginWithFacebookModal.OpenSelf(true);
            }
        }
    }

    private void OpenNewTopicModal() {
        UIManager.Instance.NewTopicModal.OpenForTopic();
        hasUnlockedNewTopic = false;
    }

    /// <summary>
    /// Forces a remote settings refresh, then polls until WordManager holds a real word. Until then
    /// the label keeps the NoWordOfTheDay text that LoadScreen set.
    /// </summary>
    IEnumerator CR_WaitForWordOfTheDay() {
		RemoteSettings.ForceUpdate();
		yield return new WaitWhile(() => string.IsNullOrEmpty(WordManager.Instance.WordOfTheDay) || WordManager.Instance.WordOfTheDay == WordManager.NoWordOfTheDay); 
		wordOfTheDayText.text = WordManager.Instance.WordOfTheDay.ToUpper();
	}

	/// <summary>
	/// Always updates the badge. The collect modal opens on its own only when there is something to
	/// collect and no unlock, rate-us or game-complete modal is pending. It then waits for the
	/// achievements modal to finish closing, and skips opening if the collect modal is already
	/// active.
	/// </summary>
	IEnumerator CR_WaitForAchievementsClosed() {
		int badgeNum = UIManager.Instance.AchievementsModal.UpdateAchievements();
		achievementsBadge.SetActive(badgeNum > 0);
		achievementsBadgeLabel.text = badgeNum.ToString();
		if (badgeNum > 0 && !hasUnlockedNewTopic && !hasUnlockedNewCharacter && !hasUnlockedNewCostume && !LevelManager.Instance.ShouldShowRateUs() && !shouldShowGameCompleteModal) {
			yield return new WaitUntil(() => UIManager.Instance.AchievementsModal.HasFinishedClosing);
			if (!UIManager.Instance.CollectAchievementsModal.gameObject.activeSelf) {
				UIManager.Instance.CollectAchievementsModal.Load();
			}
		}
	}

	private void UpdateButtons() {
		foreach(LevelButton button in allLevelButtons) {
			button.UpdateState();
		}
	}

}
