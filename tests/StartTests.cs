using Xunit;

public class StartTests {
	[Fact]
	public void NewPlayerGoesFromLoginToFirstLevelThenToTheMapAndASecondStartKeepsProgress() {
		using (var game = new GameRun()) {
			Assert.Contains("screen LoginScreen", game.Show());
			game.Run("call LoginScreen.GoToLevelSelect", "wait 8");
			string level = game.Show();
			Assert.Contains("screen InGameScreen", level);
			Assert.Contains("levelNumText: ~ 1 ~", level);
			Assert.Contains("tutorial TutorialModal", level);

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

			game.Restart();
			game.Run("call LoginScreen.GoToLevelSelect", "wait 5");
			Assert.Contains("screen LevelSelectScreen", game.Show());
		}
	}
}
