using Xunit;

public class StartTests {
	[Fact]
	public void NewPlayerGoesFromLoginToFirstLevelAndFromTheMapToEachLevelAndASecondStartKeepsProgress() {
		using (var game = new GameRun()) {
			Assert.Contains("screen LoginScreen", game.Show());
			game.Run("call LoginScreen.GoToLevelSelect", "wait 8");
			string level = game.Show();
			Assert.Contains("screen InGameScreen", level);
			Assert.Contains("levelNumText: ~ 1 ~", level);
			Assert.Contains("tutorial TutorialModal", level);

			// Left at once, then opened again from the map's button.
			game.Run("call TutorialModal.Close", "call InGameScreen.ShowExitGameModal", "call ExitGameModal.ExitGame", "wait 5");
			Assert.Contains("topic Animals: 1 2-locked", game.Show());
			game.Run("call Level1.InitLevelDetails", "wait 1", "call LevelDetailsModal.StartLevel", "wait 8");
			Assert.Contains("levelNumText: ~ 1 ~", game.Show());

			game.Run("call TutorialModal.Close", "wait 2");
			foreach (string word in new[] { "owls", "vowels", "spell" }) {
				Assert.True(game.Spell(word));
				game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			}
			game.PlayLevel();
			Assert.Contains("levelStatusText: COMPLETE", game.Show());
			game.Run("call LevelOverModal.NextLevel", "wait 5");
			string map = game.Show();
			Assert.Contains("screen LevelSelectScreen", map);
			Assert.Contains("topic Animals: 1 2 3-locked 4-locked", map);
			game.Run("call Level2.InitLevelDetails", "wait 1", "call LevelDetailsModal.StartLevel", "wait 3");
			Assert.Contains("levelNumText: ~ 2 ~", game.Show());

			game.Restart();
			game.Run("call LoginScreen.GoToLevelSelect", "wait 5");
			Assert.Contains("screen LevelSelectScreen", game.Show());
		}
	}
}
