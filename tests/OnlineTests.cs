/*
 * End-to-end tests of the online features. Each drives a GameRun with scripted commands such as
 * "call Type.Method" and "wait N", then checks the text from Show, the manager singletons and the
 * players' JSON store, playfab.json, in the run's data folder. The helpers build the flows in
 * order: LoginAs picks the Facebook user through FB_USER before the login call, PassLevel1 plays a
 * level, and LogoutInSettings opens the settings and logs out. Restart begins a new start on the
 * same data folder, which is how a test meets stored sessions, players and saves a second time.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// Facebook login, the PlayFab stand-in's statistics and user data, the friend boards and the cloud save.
public class OnlineTests {
	// The PlayFab stand-in's store: players in the order they joined.
	static JToken Player(GameRun game, int index) => JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "playfab.json")))["Players"][index];
	/// <summary>
	/// A statistic not yet written reads as null and so as -1, a value none of the checks expects.
	/// </summary>
	static int Stat(GameRun game, int player, string name) => (int?)Player(game, player)["Statistics"][name] ?? -1;
	/// <summary>
	/// With no SaveData entry, the ?. gives null rather than throwing.
	/// </summary>
	static string CloudSave(GameRun game, int player) => (string)Player(game, player)["Data"]["SaveData"]?["Value"];
	/// <summary>
	/// Needs the compact form, with no space after the colon and the number as a string; a save
	/// that only reached level 1 does not match.
	/// </summary>
	static bool ReachedLevel2(string save) => save.Contains("\"levelData-highestLevel\":\"2\"");

	static void LoginAs(GameRun game, string user) {
		// The variable stays set for later starts and other tests in the process until cleared, as
		// the first test does before its restart.
		Environment.SetEnvironmentVariable("FB_USER", user);
		game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.LoginWithFB", "wait 3");
	}

	// Passes level 1 from the map, then opens and closes the settings, whose closing saves: the save made on leaving the
	// level comes before the map unlocks level 2.
	static void PassLevel1(GameRun game) {
		// The level is started directly through LevelManager, with no scripted click on the map.
		LevelManager.Instance.StartLevel(1); game.Run("wait 4");
		game.PlayLevel();
		game.Run("call LevelOverModal.NextLevel", "wait 5", "call LevelSelectScreen.OpenSettings", "wait 2", "call SettingsModal.CloseSelf", "wait 2");
	}

	static void LogoutInSettings(GameRun game) {
		game.Run("call LevelSelectScreen.OpenSettings", "wait 2", "call SettingsModal.LoginLogout", "wait 1");
	}

	[Fact]
	public void FacebookLoginCreatesThePlayerWithTheRewardAndASavedSessionLogsInAtTheNextStart() {
		using (var game = new GameRun()) {
			game.Run("call LoginScreen.SkipTutorial");
			LoginAs(game, "Ann Lee");
			string reward = game.Show();
			Assert.Contains("modal PurchaseSuccessModal", reward);
			Assert.Contains("Collect 50", reward);
			Assert.Equal(50, GameManager.Instance.Coins);
			Assert.Equal(1, Stat(game, 0, "LevelProgress"));
			Assert.Equal("0", (string)Player(game, 0)["Data"]["character"]["Value"]);
			Assert.Equal("0", (string)Player(game, 0)["Data"]["costume"]["Value"]);

			game.Run("call PurchaseSuccessModal.Hide", "wait 8");
			Assert.Contains("levelNumText: ~ 1 ~", game.Show());

			// The next start finds the Facebook session and logs in to the same PlayFab player, with no second reward.
			Environment.SetEnvironmentVariable("FB_USER", null);
			game.Restart();
			game.Run("wait 3");
			string map = game.Show();
			Assert.Contains("screen LevelSelectScreen", map);
			Assert.DoesNotContain("PurchaseSuccessModal", map);
			Assert.True(PlayfabManager.Instance.IsLoggedIn);
			Assert.Equal((string)Player(game, 0)["PlayFabId"], PlayfabManager.Instance.CurrentUser.playfabID);
			// A second player in the store would mean the restart created a new PlayFab player.
			Assert.Throws<ArgumentOutOfRangeException>(() => Player(game, 1));
			// The store's login link is for guests only.
			game.Run("call LevelSelectScreen.OpenCoinStore", "wait 1", "call FreeCoinsList.GoToLogin");
			// A call to a hidden or non-interactable button is not run; the refusal shows only in
			// the run's log.
			Assert.Contains("refused: FreeCoinsList.GoToLogin has its button hidden or not interactable", game.Log.ToString());
		}
	}

	[Fact]
	public void FriendBoardsRankThePlayersStoredByEarlierRunsAndAGuestIsAskedToLogIn() {
		using (var game = new GameRun()) {
			GameRun.DisableTutorials();
			LoginAs(game, "Ann Lee");
			PassLevel1(game);
			LogoutInSettings(game);
			game.Run("call SettingsModal.CloseSelf", "wait 1");
			// Ann's owl is stored as -1, as for a default owl outside the character list: her rows show the default owl.
			var store = JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "playfab.json")));
			store["Players"][0]["Data"]["character"]["Value"] = "-1";
			File.WriteAllText(Path.Combine(game.DataDir, "playfab.json"), store.ToString());

			game.Restart();
			GameRun.DisableTutorials();
			LoginAs(game, "Bob Stone");
			// Ann's picture stands on the button of her level.
			Assert.Contains("topic Animals: 1 2+1 3-locked ", game.Show());
			game.Run("call LevelSelectScreen.OpenLeaderboards", "wait 8");
			string boards = game.Show();
			// Ann passed level 1, so her LevelProgress is 2; Bob has only just joined, so his is
			// 1, which puts Ann first.
			Assert.Contains("medallionLabel: #1\n  nameLabel: Ann / Lee\n  scoreLabel: 2\n  medallionLabel: #2\n  nameLabel: Bob / Stone\n  scoreLabel: 1", boards);
			Assert.DoesNotContain("Loading scores", boards);
			// Each tab shows its own board only.
			string bestWord = GameManager.Instance.HighestScoringWord + " / (" + GameManager.Instance.HighestWordScore + ")";
			game.Run("call LeaderboardsModal.OpenBestWord");
			Assert.Contains("nameLabel: Ann / Lee\n  scoreLabel: " + bestWord, game.Show());
			game.Run("call LeaderboardsModal.OpenTotalWords");
			boards = game.Show();
			Assert.Contains("nameLabel: Ann / Lee\n  scoreLabel: " + DictionaryManager.Instance.GetTotalWordsSpelled(), boards);
			Assert.DoesNotContain(bestWord, boards);
			// Each row holds the player's owl.
			var rows = UnityEngine.Object.FindObjectsOfType<LeaderboardListItem>();
			Assert.Equal(2, rows.Length);
			Assert.All(rows, row => Assert.NotEmpty(row.GetComponentsInChildren<Character>(true)));

			// The level details are opened by calling Init(1) directly, then given four seconds to
			// load the board.
			game.Run("call LeaderboardsModal.CloseLeaderboard", "wait 1"); UIManager.Instance.LevelDetailsModal.Init(1); game.Run("wait 4");
			string details = game.Show();
			Assert.Contains("username: 1. Ann L\n  score: " + LevelManager.Instance.Levels[0].HighScore, details);
			Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<HighscoreListItem>().GetComponentsInChildren<Character>(true));

			// A guest: the boards say to connect, the level's widget shows the login button and his own score.
			game.Run("call LevelDetailsModal.CloseSelf", "wait 1");
			LogoutInSettings(game);
			game.Run("call SettingsModal.CloseSelf", "wait 1", "call LevelSelectScreen.OpenLeaderboards", "wait 8");
			Assert.Contains("Connect with Facebook", game.Show());
			game.Run("call LeaderboardsModal.CloseLeaderboard", "wait 1"); UIManager.Instance.LevelDetailsModal.Init(1); game.Run("wait 4");
			string guest = game.Show();
			Assert.Contains("scoreLabel: " + LevelManager.Instance.Levels[0].HighScore, guest);
			// A guest's widget shows no ranked rows, only his own score from the local level.
			Assert.DoesNotContain("username:", guest);
			game.Run("call LevelLeaderboardsWidget.Login", "wait 2");
			Assert.Contains("screen LoginScreen", game.Show());
		}
	}

	[Fact]
	public void PassingALevelWritesItsScoreTheLevelProgressTheBestWordAndTheWordCount() {
		using (var game = new GameRun()) {
			GameRun.DisableTutorials();
			LoginAs(game, "Ann Lee");
			PassLevel1(game);
			int score = LevelManager.Instance.Levels[0].HighScore;
			Assert.Equal(score, Stat(game, 0, "ScoreLevel1"));
			Assert.Equal(2, Stat(game, 0, "LevelProgress"));
			Assert.Equal(DictionaryManager.Instance.GetTotalWordsSpelled(), Stat(game, 0, "TotalWords"));
			// DecodeBestWord unpacks the stored number into a Vector2 whose x is the word id and y
			// the word's score.
			UnityEngine.Vector2 best = PlayfabManager.Instance.DecodeBestWord(Stat(game, 0, "BestWordScore"));
			Assert.Equal(DictionaryManager.Instance.GetWordID(GameManager.Instance.HighestScoringWord), (int)best.x);
			Assert.Equal(GameManager.Instance.HighestWordScore, (int)best.y);

			// A statistic only rises, unless forced.
			PlayfabManager.Instance.SetLevelLeaderboardScore(1, score - 1);
			Assert.Equal(score, Stat(game, 0, "ScoreLevel1"));
			PlayfabManager.Instance.SetLeaderboardValue("ScoreLevel1", 5, true);
			Assert.Equal(5, Stat(game, 0, "ScoreLevel1"));
		}
	}

	[Fact]
	public void EachSaveGoesUpAndALoginBehindTheCloudSaveOffersTheCloudOrTheLocalOne() {
		using (var game = new GameRun()) {
			GameRun.DisableTutorials();
			LoginAs(game, "Ann Lee");
			PassLevel1(game);
			Assert.True(ReachedLevel2(CloudSave(game, 0)));

			// The local save goes back to level 1: logged out, reset as a guest.
			void ResetAsGuestThenLogin() {
				LogoutInSettings(game);
				game.Run("call SettingsModal.ResetProgress", "wait 2", "call ResetProgressModal.ResetProgress", "wait 2");
				Assert.False(ReachedLevel2(File.ReadAllText(Path.Combine(game.DataDir, "save.json"))));
				LoginAs(game, "Ann Lee");
			}
			ResetAsGuestThenLogin();
			string conflict = game.Show();
			Assert.Contains("modal SaveConflictModal", conflict);
			Assert.Contains("remoteDataInfo: Level 2", conflict);
			Assert.Contains("localDataInfo: Level 1", conflict);
			game.Run("call SaveConflictModal.UseCloudSave", "wait 3");
			Assert.Contains("topic Animals: 1 2 3-locked", game.Show());
			Assert.Equal(2, LevelManager.Instance.HighestUnlockedLevel.LevelNumber);

			ResetAsGuestThenLogin();
			Assert.Contains("modal SaveConflictModal", game.Show());
			// Choosing the local save also sends it up: the cloud save no longer reaches level 2.
			game.Run("call SaveConflictModal.UseLocalSave", "wait 3");
			Assert.Contains("topic Animals: 1 2-locked", game.Show());
			Assert.False(ReachedLevel2(CloudSave(game, 0)));
		}
	}

	[Fact]
	public void SettingsLogOutAndInAndTheResetClearsTheStatisticsTheSaveAndTheLogin() {
		using (var game = new GameRun()) {
			GameRun.DisableTutorials();
			LoginAs(game, "Ann Lee");
			PassLevel1(game);
			game.Run("call LevelSelectScreen.OpenSettings", "wait 2");
			Assert.Contains("playerNameText: Ann Lee", game.Show());
			game.Run("call SettingsModal.LoginLogout", "wait 1");
			string guest = game.Show();
			Assert.Contains("playerNameText: Guest", guest);
			Assert.Contains("logoutButtonText: Login", guest);
			Assert.False(FacebookManager.Instance.IsLoggedIn);

			game.Run("call SettingsModal.LoginLogout", "wait 2");
			Assert.Contains("screen LoginScreen", game.Show());
			LoginAs(game, "Ann Lee");
			Assert.Contains("screen LevelSelectScreen", game.Show());
			Assert.True(PlayfabManager.Instance.IsLoggedIn);

			game.Run("call LevelSelectScreen.OpenSettings", "wait 2", "call SettingsModal.ResetProgress", "wait 2");
			Assert.Contains("modal ResetProgressModal", game.Show());
			game.Run("call ResetProgressModal.ResetProgress", "wait 2");
			// The reset writes the statistics back rather than removing them; a missing one would
			// read -1.
			Assert.Equal(1, Stat(game, 0, "LevelProgress"));
			Assert.Equal(0, Stat(game, 0, "ScoreLevel1"));
			Assert.Equal(0, Stat(game, 0, "BestWordScore"));
			Assert.Equal(0, Stat(game, 0, "TotalWords"));
			Assert.False(ReachedLevel2(File.ReadAllText(Path.Combine(game.DataDir, "save.json"))));
			Assert.True(LevelManager.Instance.Levels[1].IsLocked);
			Assert.False(FacebookManager.Instance.IsLoggedIn);
			Assert.False(PlayfabManager.Instance.IsLoggedIn);
			string login = game.Show();
			Assert.Contains("screen LoginScreen", login);
			// The reset leaves no modal open over the login screen.
			Assert.DoesNotContain("modal ", login);
			// The cleared save went up before the logout: the next login offers no old progress.
			Assert.False(ReachedLevel2(CloudSave(game, 0)));
			LoginAs(game, "Ann Lee");
			Assert.DoesNotContain("SaveConflictModal", game.Show());
		}
	}

	[Fact]
	public void NoSaveGoesUpAfterLogoutAndABestWordTheDictionaryLacksIsNotReported() {
		using (var game = new GameRun()) {
			GameRun.DisableTutorials();
			LoginAs(game, "Ann Lee");
			PassLevel1(game);
			int best = Stat(game, 0, "BestWordScore");

			// A best word from elsewhere (a save of another dictionary) has no word id: the boards still open.
			GameManager.Instance.HighestScoringWord = "qqqq";
			GameManager.Instance.HighestWordScore = 999;
			game.Run("call LevelSelectScreen.OpenLeaderboards", "wait 8");
			Assert.Contains("modal LeaderboardsModal", game.Show());
			Assert.Equal(best, Stat(game, 0, "BestWordScore"));

			// After logout the saves stay on the device.
			game.Run("call LeaderboardsModal.CloseLeaderboard", "wait 1");
			string before = CloudSave(game, 0);
			LogoutInSettings(game);
			// Coins change after logout and closing the settings saves, yet the cloud copy stays
			// as it was.
			GameManager.Instance.AddCoins(7);
			game.Run("call SettingsModal.CloseSelf", "wait 2");
			Assert.Equal(before, CloudSave(game, 0));
		}
	}
}
