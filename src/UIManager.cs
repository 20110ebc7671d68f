/*
 * Holds scene references to the game's screens, modals and the power-up widget and exposes each
 * through a read-only property, so other code reaches them through the singleton instance. Init
 * picks up the ScreenManager on the same GameObject. Start caches the screen size and aspect ratio
 * once and then sets IsInitialized. ReturnToLevelSelect hides the banner ad and either loads level
 * select at once or, after a passed level, saves, waits briefly, optionally shows an interstitial,
 * closes the level over modal and then loads level select.
 */
using AppAdvisory.Ads;
using MivoNor.UI;
using MivoNor.Utils;
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages all the screens and modals in the game. There is one instance of this behaviour per scene.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
	/// <summary>
	/// Null until Init runs, and null if the GameObject has no ScreenManager component, since
	/// GetComponent returns null when none is found.
	/// </summary>
	public ScreenManager ScreenManager => _screenManager;

	#region Loading Screen
	[Header("Screens")]
	[SerializeField] private LoadingScreen loadingScreen;
	public LoadingScreen LoadingScreen => loadingScreen;
	#endregion

	#region Login Screen
	[SerializeField] private LoginScreen loginScreen;
	public LoginScreen LoginScreen => loginScreen;
	#endregion

	#region In-Game Screen
	/// <summary>
	/// The field is serialized under the name moveCountModeScreen but exposed as InGameScreen.
	/// Renaming the field would drop the inspector reference unless the old name is kept with
	/// FormerlySerializedAs.
	/// </summary>
	[SerializeField] private InGameScreen moveCountModeScreen;
	public InGameScreen InGameScreen => moveCountModeScreen;
	#endregion

	#region Level Select Screen
	[SerializeField] private LevelSelectScreen levelSelectScreen;
	public LevelSelectScreen LevelSelectScreen => levelSelectScreen;
	#endregion

	#region DailyRewardScreen
	[SerializeField] private DailyRewardScreen dailyRewardScreen;
	public DailyRewardScreen DailyRewardScreen => dailyRewardScreen;
	#endregion

	#region Level Details Modal
	[Header("Modals")]
	[SerializeField] private LevelDetailsModal levelDetailsModal;
	public LevelDetailsModal LevelDetailsModal => levelDetailsModal;
	#endregion

	#region Exit Game Modal
	[SerializeField] private ExitGameModal exitGameModal;
	public ExitGameModal ExitGameModal => exitGameModal;
	#endregion

	#region Times Up Modal
	[SerializeField] private UIModal timesUpModal;
	public UIModal TimesUpModal => timesUpModal;
	#endregion

	#region VictoryModal
	[SerializeField] private VictoryModal victoryModal;
	public VictoryModal VictoryModal => victoryModal;
	#endregion

	#region Out Of Moves Modal
	[SerializeField] private OutOfMovesModal outOfMovesModal;
	public OutOfMovesModal OutOfMovesModal => outOfMovesModal;
	#endregion

	#region Level Over Modal
	[SerializeField] private LevelOverModal levelOverModal;
	public LevelOverModal LevelOverModal => levelOverModal;
	#endregion

	#region My Words Modal
	[SerializeField] private MyWordsModal myWordsModal;
	public MyWordsModal MyWordsModal => myWordsModal;
	#endregion

	#region Store Modal
	[SerializeField] private StoreModal storeModal;
	public StoreModal StoreModal => storeModal;
	#endregion

	#region Purchase Success Modal
	[SerializeField] private PurchaseSuccessModal purchaseSuccessModal;
	public PurchaseSuccessModal PurchaseSuccessModal => purchaseSuccessModal;
	#endregion

	#region Leaderboards Modal
	[SerializeField] private LeaderboardsModal leaderboardsModal;
	public LeaderboardsModal LeaderboardsModal => leaderboardsModal;
	#endregion

	#region Achievements Modal
	[SerializeField] private AchievementsModal achievementsModal;
	public AchievementsModal AchievementsModal => achievementsModal;
	#endregion

	#region Settings Modal
	[SerializeField] private UIModal settingsModal;
	public UIModal SettingsModal => settingsModal;
	#endregion

	#region Reset Game Modal
	[SerializeField] private ResetProgressModal resetProgressModal;
	public ResetProgressModal ResetProgressModal => resetProgressModal;
	#endregion
	
	#region Topic Words Modal
	[SerializeField] private TopicWordsModal topicWordsModal;
	public TopicWordsModal TopicWordsModal => topicWordsModal;
	#endregion
	
	#region Word Of The Day Modal
	[SerializeField] private WordOfTheDayModal wordOfTheDayModal;
	public WordOfTheDayModal WordOfTheDayModal => wordOfTheDayModal;
	#endregion
	
	#region Quick Define Modal
	[SerializeField] private QuickDefineModal quickDefineModal;
	public QuickDefineModal QuickDefineModal => quickDefineModal;
	#endregion

	#region Save Conflict Modal
	[SerializeField] private SaveConflictModal saveConflictModal;
	public SaveConflictModal SaveConflictModal => saveConflictModal;
	#endregion

	#region Pregame Modal
	[SerializeField] private PregameModal pregameModal;
	public PregameModal PregameModal => pregameModal;
	#endregion

	#region New Topic Modal
	[SerializeField] private NewTopicModal newTopicModal;
	public NewTopicModal NewTopicModal => newTopicModal;
	#endregion

	#region Game Complete Modal
	[SerializeField] private UIModal gameCompleteModal;
	public UIModal GameCompleteModal => gameCompleteModal;
	#endregion

	#region Rate This App Modal
	[SerializeField] private RateThisAppModal rateThisAppModal;
	public RateThisAppModal RateThisAppModal => rateThisAppModal;
	#endregion

	#region Collect Achievements Modal
	[SerializeField] private CollectAchievementsModal collectAchievementsModal;
	public CollectAchievementsModal CollectAchievementsModal => collectAchievementsModal;
	#endregion

	#region Wardrobe Modal
	[SerializeField] private WardrobeModal wardrobeModal;
	public WardrobeModal WardrobeModal => wardrobeModal;
	#endregion
	
	#region Costume Unlocked Modal
	[SerializeField] private CostumeUnlockedModal costumeUnlockedModal;
	public CostumeUnlockedModal CostumeUnlockedModal => costumeUnlockedModal;
	#endregion

	#region Character Unlocked Modal
	[SerializeField] private CharacterUnlockedModal characterUnlockedModal;
	public CharacterUnlockedModal CharacterUnlockedModal => characterUnlockedModal;
	#endregion

	#region Login With Facebook Modal
	[SerializeField] private LoginWithFacebookModal loginWithFacebookModal;
	public LoginWithFacebookModal LoginWithFacebookModal => loginWithFacebookModal;
	#endregion

	#region Widgets
	/// <summary>
	/// The powerup helper widget
	/// </summary>
	[Header("Widgets")]
	[SerializeField] private PowerUpHelper powerUpHelper;
	public PowerUpHelper PowerUpHelper => powerUpHelper;
	#endregion

	#region Accessors
	private ScreenManager _screenManager;
	/// <summary>
	/// <c>True</c> once the screen dimensions and aspect ratio have been read, otherwise <c>False</c>
	/// </summary>
	public bool IsInitialized { get; private set; }
	public float ScreenWidth => effectiveScreenWidth;
	public float ScreenHeight => effectiveScreenHeight;
	public float AspectRatio => aspectRatio;
	/// <summary>
	/// Read live from Screen.safeArea on every call, unlike ScreenWidth and ScreenHeight, which
	/// return the values cached in Start.
	/// </summary>
	public static float SafeScreenHeight
	{
		get
		{
			return Screen.safeArea.height;
		}
	}
	#endregion

	#region Privates
	/// <summary>
	/// Defaults to 1 until Start runs, while the cached width and height stay 0. Reads made before
	/// IsInitialized is true return these defaults.
	/// </summary>
	private float aspectRatio = 1f;
	private int effectiveScreenWidth;
	private int effectiveScreenHeight;
	#endregion

	#region Initialization
	protected override void Init()
	{
		_screenManager = GetComponent<ScreenManager>();
	}

	protected void Start()
	{
		effectiveScreenWidth = Screen.width;
		effectiveScreenHeight = Screen.height;
		// The width is cast to float before dividing so the ratio isn't truncated by integer
		// division: 1080 by 1920 gives 0.5625 rather than 0.
		aspectRatio = (float)effectiveScreenWidth / effectiveScreenHeight;
		IsInitialized = true;
	}
	#endregion

	/// <summary>
	/// showAd only matters when passedLevel is true. Otherwise the level select screen loads
	/// immediately, nothing is saved and this method does not close the level over modal.
	/// </summary>
	public void ReturnToLevelSelect(bool showAd, bool passedLevel = false)
	{
		//hide banner
		AdsManager.Instance.HideBanner();

		if (passedLevel)
		{
			//save game progress before going to level select
			SaveManager.Instance.Save();
			// The save runs before the coroutine starts, so progress is stored before the delay,
			// the ad and the screen change.
			StartCoroutine(CR_ReturnToLevelSelect(showAd));
		}
		else
		{
			levelSelectScreen.LoadScreen();
		}
	}

	private IEnumerator CR_ReturnToLevelSelect(bool showAd)
	{
		// The 0.2 second delay comes before the optional interstitial and before the level over
		// modal closes and level select loads.
		yield return new WaitForSeconds(0.2f);
		if (showAd)
		{
			AdsManager.Instance.ShowInterstitial();
		}

		levelOverModal.CloseSelf();
		levelSelectScreen.LoadScreen();
	}

	public static bool IsIPadPro()
	{
		// Compares SystemInfo.deviceModel exactly against the eight listed identifiers. A string
		// switch compares ordinally, so any other spelling, letter case or model returns false.
		switch (SystemInfo.deviceModel)
		{
			case "iPad8,1":
			case "iPad8,2":
			case "iPad8,3":
			case "iPad8,4":
			case "iPad8,5":
			case "iPad8,6":
			case "iPad8,7":
			case "iPad8,8":
				return true;
			default:
				return false;
		}
	}

	public static bool IsIPad()
	{
		switch (SystemInfo.deviceModel)
		{
			default:
				return false;
		}
	}
}
