/*
 * End-to-end tests that drive the game with GameRun's scripted lines ("call Type.Method", "wait
 * seconds", "drag", "press") and check the text dump from Show() and the Log. The first test takes
 * a new player from the login screen into level 1 and back out to the map. It then re-enters level
 * 1, spells the tutorial words, finishes the level and opens level 2. A restart follows to check
 * that progress persists, and a closing modal is reopened. The second test checks that script
 * lines reach only what a tap could: each refused or malformed line is logged and skipped, and the
 * lines after it still run.
 */
using Xunit;

public class StartTests {
	[Fact]
	public void NewPlayerGoesFromLoginToFirstLevelAndFromTheMapToEachLevelAndASecondStartKeepsProgress() {
		using (var game = new GameRun()) {
			Assert.Contains("screen LoginScreen", game.Show());
			game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 8");
			string level = game.Show();
			Assert.Contains("screen InGameScreen", level);
			Assert.Contains("levelNumText: ~ 1 ~", level);
			Assert.Contains("tutorial TutorialModal", level);
			// The grid shows under the tutorial box.
			Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(level, "^  [A-Z]( [A-Z]){4}$", System.Text.RegularExpressions.RegexOptions.Multiline).Count);

			// Left at once, then opened again from the map's button.
			game.Run("call TutorialModal.Close", "call InGameScreen.ShowExitGameModal", "call ExitGameModal.ExitGame", "wait 5");
			// Leaving level 1 without finishing it keeps level 2 locked.
			Assert.Contains("topic Animals: 1 2-locked", game.Show());
			game.Run("call Level1.InitLevelDetails", "wait 1", "call LevelDetailsModal.StartLevel", "wait 8");
			Assert.Contains("levelNumText: ~ 1 ~", game.Show());

			game.Run("call TutorialModal.Close", "wait 2");
			// Each tutorial word opens the next tutorial box, so every word is followed by a wait
			// and a Close before the next one is spelled.
			foreach (string word in new[] { "owls", "vowels", "spell" }) {
				Assert.True(game.Spell(word));
				game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			}
			game.PlayLevel();
			Assert.Contains("levelStatusText: COMPLETE", game.Show());
			game.Run("call LevelOverModal.NextLevel", "wait 5");
			string map = game.Show();
			Assert.Contains("screen LevelSelectScreen", map);
			// Completing level 1 unlocks only level 2; levels 3 and 4 stay locked.
			Assert.Contains("topic Animals: 1 2 3-locked 4-locked", map);
			game.Run("call Level2.InitLevelDetails", "wait 1", "call LevelDetailsModal.StartLevel", "wait 3");
			Assert.Contains("levelNumText: ~ 2 ~", game.Show());

			// SkipTutorial is not called after the restart, so reaching the map depends on the
			// progress saved by the first run.
			game.Restart();
			game.Run("call LoginScreen.GoToLevelSelect", "wait 5");
			Assert.Contains("screen LevelSelectScreen", game.Show());

			// Opened again while its close still runs, a modal stays open and calls back.
			game.Run("call LevelSelectScreen.OpenSettings", "wait 2", "call SettingsModal.CloseSelf");
			// Set only by the callback passed to Open, so it proves the reopened modal reported
			// its opening.
			bool opened = false;
			UIManager.Instance.SettingsModal.Open(() => opened = true);
			game.Run("wait 2");
			Assert.True(opened && UIManager.Instance.SettingsModal.gameObject.activeSelf && UIManager.Instance.SettingsModal.HasFinishedOpening);
		}
	}

	[Fact]
	public void TypedLinesDoOnlyWhatATapCanAndABadLineIsReportedAndSkipped() {
		using (var game = new GameRun()) {
			// Tutorials are switched off before any line runs, so no tutorial box stands in front
			// of the screens these lines target.
			GameRun.DisableTutorials();
			// Expected outcome of each line in order: UpdateButtons is refused as not public, and
			// the second GoToLevelSelect is refused because the login screen is gone. AddCoins and
			// StartLevel are refused as manager methods, and FinalizePurchase is refused without a
			// payment. Reading Coins logs 0. The drag with letters and "wait x" are bad lines.
			// ReturnToPreviousScreen closes the store, and the Level30 button is hidden.
			game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 5", "call LevelSelectScreen.OpenCoinStore", "wait 1",
				"call LevelSelectScreen.UpdateButtons", "call LoginScreen.GoToLevelSelect", "call GameManager.AddCoins 500", "call LevelManager.StartLevel 30",
				"call Coins3000.FinalizePurchase", "call GameManager.Coins", "drag 0,0 1,0 EAC", "wait x",
				"call StoreModal.ReturnToPreviousScreen", "wait 1", "call Level30.InitLevelDetails");
			string log = game.Log.ToString();
			Assert.Contains("refused: LevelSelectScreen.UpdateButtons is not public", log);
			Assert.Contains("refused: LoginScreen.GoToLevelSelect is not shown", log);
			Assert.Contains("refused: GameManager.AddCoins is not on the UI (of a manager, only a property is read)", log);
			Assert.Contains("refused: LevelManager.StartLevel is not on the UI", log);
			Assert.Contains("refused: Coins3000.FinalizePurchase comes only after a payment or a coin check", log);
			// The read of the GameManager.Coins property is logged as a value on its own line.
			Assert.Contains("\n0\n", log);
			Assert.Contains("bad line: drag 0,0 1,0 EAC", log);
			Assert.Contains("bad line: wait x", log);
			Assert.Contains("refused: Level30.InitLevelDetails has its button hidden or not interactable", log);
			// None of the refused lines changed the balance.
			Assert.Equal(0, GameManager.Instance.Coins);
			Assert.Contains("screen LevelSelectScreen", game.Show());
			// ReturnToPreviousScreen ran despite the bad lines before it, so the store is closed
			// and no modal remains.
			Assert.DoesNotContain("modal", game.Show());

			// A hidden GameObject that is tapped is refused; #N names the Nth shown object of a name, here the topic list's second row.
			game.Run("call LevelSelectScreen.OpenGameCompleteModal", "call TopicButton.ShowTopicWords", "wait 1", "call TopicWordListItem(Clone)#2.SeeDefinition", "wait 1");
			Assert.Contains("refused: LevelSelectScreen.OpenGameCompleteModal has its button hidden or not interactable", game.Log.ToString());
			// APE is the word of the second row, so its definition shows that #2 picked that row.
			Assert.Contains("targetWord: APE", game.Show());
		}
	}
}
