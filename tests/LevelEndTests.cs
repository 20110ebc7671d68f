using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Special tiles and the ends of a level: won, out of moves (coins, video, declined), retried, left.
public class LevelEndTests {
	// A player on the map with tutorials off (TutorialManager's inspector switch), then in level id.
	static GameRun AtLevel(int id) {
		var game = new GameRun();
		ToMap(game);
		LevelManager.Instance.StartLevel(id); game.Run("wait 4");
		return game;
	}

	static void ToMap(GameRun game) {
		GameRun.DisableTutorials();
		game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 5");
	}

	static Tile At(int column, int row) => Commands.Tiles().First(t => t.Column == column && t.Row == row);

	// Paths over neighbouring tiles spelling dictionary words of the given lengths (longest first) that pass the test.
	// Words of any topic (or with a topic base form) are left out: the default owl's power counts them as topic words.
	static IEnumerable<List<Tile>> Paths(GameRun game, int minLength, int maxLength, Func<List<Tile>, bool> pathOk) {
		var words = new List<string>();
		using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + System.IO.Path.Combine(game.DataDir, "dwdictionary.db") + ";Pooling=False")) {
			db.Open();
			var command = db.CreateCommand();
			command.CommandText = "SELECT word FROM words WHERE length(word) BETWEEN @min AND @max";
			command.Parameters.AddWithValue("@min", minLength);
			command.Parameters.AddWithValue("@max", maxLength);
			using (var reader = command.ExecuteReader()) { while (reader.Read()) { words.Add(reader.GetString(0)); } }
		}
		var topicWords = new HashSet<string>(LevelManager.Instance.Topics.SelectMany(t => t.AllTopicWords));
		var tiles = Commands.Tiles();
		List<Tile> Find(string word, Tile at, List<Tile> path) {
			if (char.ToUpper(word[path.Count]) != at.LetterChar || path.Contains(at)) { return null; }
			path = path.Append(at).ToList();
			if (path.Count == word.Length) { return pathOk(path) ? path : null; }
			return tiles.Where(t => Math.Abs(t.Column - at.Column) <= 1 && Math.Abs(t.Row - at.Row) <= 1)
				.Select(t => Find(word, t, path)).FirstOrDefault(p => p != null);
		}
		foreach (string word in words.OrderByDescending(w => w.Length)) {
			List<Tile> found = tiles.Select(t => Find(word, t, new List<Tile>())).FirstOrDefault(p => p != null);
			if (found != null && !topicWords.Contains(word) && !topicWords.Contains(DictionaryManager.Instance.TryFindBaseForm(word))) { yield return found; }
		}
	}

	static List<Tile> FindWord(GameRun game, int minLength, int maxLength, Func<List<Tile>, bool> pathOk) => Paths(game, minLength, maxLength, pathOk).FirstOrDefault();

	static string Word(List<Tile> path) => new string(path.Select(t => t.LetterChar).ToArray());
	static int Letters(List<Tile> path) => path.Sum(t => GameManager.Instance.GetLetterScore(t.LetterChar));

	// Drags over the path; returns its word.
	static string Drag(List<Tile> path) {
		Assert.NotNull(path);
		string word = Word(path);
		Commands.Drag(path.Select(t => t.Column + "," + t.Row).ToArray());
		return word;
	}

	static string SpellWhere(GameRun game, int minLength, int maxLength, Func<List<Tile>, bool> pathOk) => Drag(FindWord(game, minLength, maxLength, pathOk));

	// Spells the cheapest short word over plain tiles that passes the test.
	static void SpellCheapest(GameRun game, Func<List<Tile>, bool> pathOk) =>
		Drag(Paths(game, 3, 4, p => p.All(t => t.SpecialEffect == null) && pathOk(p)).OrderBy(p => Letters(p) + GameManager.GetLengthBonusScore(p.Count)).FirstOrDefault());

	// Spells cheap words until a modal opens.
	static void RunOutOfMoves(GameRun game) {
		for (int i = 0; i < 20 && !UIManager.Instance.ScreenManager.HasModalOpen; i++) {
			SpellCheapest(game, p => true);
			game.Run("wait 2");
		}
	}

	static int Score() => (int)typeof(Referee).GetField("currentScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameManager.Instance.Game.Referee);

	static string Text(string shown, string label) => shown.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(label + ": ")).Substring(label.Length + 2);

	// ---- Special tiles ----

	[Fact]
	public void LongWordMakesABombThatExplodesItsNeighboursWhenUsed() {
		// Level 1 starts from a fixed 5x5 grid.
		using (var game = AtLevel(1)) {
			var made = (MivoNor.Audio.SoundHelper)typeof(TileSoundHelper).GetField("bombTileCreatedSound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameManager.Instance.Game.TileSoundHelper);
			int madeSounds = 0;
			made.OnPlay += () => madeSounds++;
			// The word's last tile becomes the bomb: one off the edges, so that short words can pass over it.
			string word = SpellWhere(game, 5, 8, p => p.Last().Column % 4 != 0 && p.Last().Row % 4 != 0);
			game.Run("wait 2");
			Assert.Equal(1, madeSounds);
			Tile bomb = Commands.Tiles().Single(t => t.SpecialEffect?.Type == TileType.Bomb);
			Assert.Equal(char.ToUpper(word.Last()), bomb.LetterChar);
			Assert.Contains("  Bomb: " + bomb.Column + "," + bomb.Row + "\n", game.Show());
			// Any bomb covers at least the four tiles beside it.
			var beside = Commands.Tiles().Where(t => Math.Abs(t.Column - bomb.Column) + Math.Abs(t.Row - bomb.Row) == 1).ToList();

			SpellWhere(game, 3, 4, p => p.Contains(bomb));
			game.Run("wait 0.05");
			Assert.True(bomb.IsVanished);
			Assert.All(beside, t => Assert.True(t.IsVanished));
			game.Run("wait 2");
			Assert.DoesNotContain(Commands.Tiles(), t => t.SpecialEffect?.Type == TileType.Bomb);
		}
	}

	[Fact]
	public void FireTileBurnsDownItsColumnAndEndsTheLevelAtTheBottomRow() {
		using (var game = AtLevel(19)) {
			// A 7x7 score attack level; the fire is lit on row 3 over plain tiles, and words keep off its column.
			int column = Enumerable.Range(0, 7).First(c => Commands.Tiles().All(t => t.Column != c || t.Row < 3 || t.SpecialEffect == null));
			Tile fire = At(column, 3);
			fire.UpdateTileType(TileType.Fire);
			var rows = new List<int>();
			for (int i = 0; i < 8 && GameManager.Instance.IsInGame; i++) {
				SpellCheapest(game, p => p.All(t => t.Column != column));
				game.Run("wait 2");
				Assert.Equal(TileType.Fire, fire.SpecialEffect.Type);
				Assert.Contains(column + "," + fire.Row, game.Show().Split('\n').Single(l => l.StartsWith("  Fire: ")).Substring(8).Split(' '));
				rows.Add(fire.Row);
			}
			// Lit on one word, then one row lower per word; on the bottom row the next word ends the level.
			Assert.Equal(new List<int> { 3, 4, 5, 6, 6 }, rows);
			Assert.False(GameManager.Instance.IsInGame);
			game.Run("wait 6");
			string shown = game.Show();
			Assert.Contains("modal LevelOverModal", shown);
			Assert.Equal("FAILED", Text(shown, "levelStatusText"));
		}
	}

	[Fact]
	public void IceTileTakesTwoWordsToThawAndStaysInPlace() {
		using (var game = AtLevel(5)) {
			// Two words over plain tiles that share one tile, the rest of each in columns of its own, so the first cannot move the second.
			var paths = Paths(game, 3, 4, p => p.All(t => t.SpecialEffect == null)).ToList();
			var (first, second, ice) = (from a in paths from b in paths let shared = a.Intersect(b).ToList() where shared.Count == 1
				let ac = a.Except(shared).Select(t => t.Column) let bc = b.Except(shared).Select(t => t.Column)
				where !ac.Intersect(bc).Any() && !ac.Concat(bc).Contains(shared[0].Column) select (a, b, shared[0])).First();
			ice.UpdateTileType(TileType.Ice);
			Drag(first);
			game.Run("wait 0.05");
			Assert.False(ice.IsVanished);
			Assert.Equal(TileType.Ice, ice.SpecialEffect.Type);
			game.Run("wait 2");
			Drag(second);
			game.Run("wait 0.05");
			Assert.False(ice.IsVanished);
			Assert.Null(ice.SpecialEffect);
			game.Run("wait 2");
		}
	}

	// ---- Level end ----

	[Fact]
	public void WinShowsVictoryAndBonusThenLevelOverWithStarsAndWordsAndUnlocksTheNextLevel() {
		using (var game = AtLevel(1)) {
			var words = new List<string>();
			for (int i = 0; i < 10 && GameManager.Instance.IsInGame; i++) {
				words.Add(SpellWhere(game, 3, 8, p => true));
				game.Run("wait 0.5");
			}
			int score = Score();
			int movesLeft = int.Parse(Text(game.Show(), "actionsOrTimerText"));
			game.Run("wait 1");
			Assert.Contains("modal VictoryModal", game.Show());
			// The bonus fireworks, one per move left, then the level over modal, whose score rolls up in a second.
			for (int i = 0; i < 30 && !game.Show().Contains("modal LevelOverModal"); i++) { game.Run("wait 1"); }
			game.Run("wait 2");
			string over = game.Show();
			Assert.DoesNotContain("modal VictoryModal", over);
			Assert.Equal("COMPLETE", Text(over, "levelStatusText"));
			// The bonus: 100 for the first move left, 20 more for each next one.
			int bonus = Enumerable.Range(0, movesLeft).Sum(i => 100 + 20 * i);
			Assert.Equal((score + bonus).ToString(), Text(over, "scoreText"));
			Assert.Equal(words.OrderByDescending(w => w.Length).First().ToUpper(), Text(over, "longestWordText"));
			Assert.Contains(Text(over, "highestScoringWordText"), words);
			Level level1 = LevelManager.Instance.Levels[0];
			Assert.Equal(3, level1.StarsAchieved);
			Assert.Equal(score + bonus, level1.HighScore);

			game.Run("call LevelOverModal.NextLevel", "wait 3");
			string map = game.Show();
			Assert.Contains("screen LevelSelectScreen", map);
			Assert.Contains("topic Animals: 1 2 3-locked", map);
			game.AwaitWordCounts();
			// A save holding a flag as a true/false literal keeps the fields after it.
			Engine.Quit(); Engine.Reset();
			string save = System.IO.Path.Combine(game.DataDir, "save.json");
			System.IO.File.WriteAllText(save, System.IO.File.ReadAllText(save).Replace("\\\"IC\\\":1", "\\\"IC\\\":true"));
			game.Restart();
			ToMap(game);
			Assert.Contains("topic Animals: 1 2 3-locked", game.Show());
			Assert.Equal(3, LevelManager.Instance.Levels[0].StarsAchieved);
			Assert.Equal(score + bonus, LevelManager.Instance.Levels[0].HighScore);
		}
	}

	[Fact]
	public void TimeTrialWinAddsABonusForEachWholeSecondLeft() {
		using (var game = AtLevel(25)) {
			// Ten words within two minutes.
			for (int i = 0; i < 14 && GameManager.Instance.IsInGame; i++) {
				SpellWhere(game, 3, 8, p => true);
				game.Run("wait 0.5");
			}
			int score = Score(), seconds = GameManager.Instance.Game.Referee.GetBonusValue();
			Assert.InRange(seconds, 90, 119);
			for (int i = 0; i < 60 && !game.Show().Contains("modal LevelOverModal"); i++) { game.Run("wait 1"); }
			game.Run("wait 2");
			string over = game.Show();
			Assert.Equal("COMPLETE", Text(over, "levelStatusText"));
			Assert.Equal((score + Enumerable.Range(0, seconds).Sum(i => 100 + 20 * i)).ToString(), Text(over, "scoreText"));
			game.AwaitWordCounts();
		}
	}

	// Level 2: 10 moves to reach 90 points; ten cheap words leave it short.
	static GameRun OutOfMoves(int coins = 0) {
		GameRun game = AtLevel(2);
		GameManager.Instance.AddCoins(coins);
		RunOutOfMoves(game);
		string shown = game.Show();
		Assert.Contains("modal OutOfMovesModal", shown);
		Assert.Equal("0", Text(shown, "actionsOrTimerText"));
		return game;
	}

	// After the extra moves: three more words, then the level fails without a second offer.
	static void PlayExtraMovesToFail(GameRun game) {
		game.Run("wait 3");
		string shown = game.Show();
		Assert.DoesNotContain("modal OutOfMovesModal", shown);
		Assert.Equal("3", Text(shown, "actionsOrTimerText"));
		Assert.True(GameManager.Instance.IsInGame);
		RunOutOfMoves(game);
		game.Run("wait 3");
		shown = game.Show();
		Assert.DoesNotContain("modal OutOfMovesModal", shown);
		Assert.Equal("FAILED", Text(shown, "levelStatusText"));
		game.AwaitWordCounts();
	}

	[Fact]
	public void OutOfMovesBuysThreeMovesForTenCoins() {
		using (var game = OutOfMoves(coins: 15)) {
			game.Run("call OutOfMovesModal.BuyRewardWithCoins");
			Assert.Equal(5, GameManager.Instance.Coins);
			PlayExtraMovesToFail(game);
		}
	}

	[Fact]
	public void OutOfMovesWithTooFewCoinsCannotBuyMoves() {
		using (var game = OutOfMoves(coins: 5)) {
			game.Run("call OutOfMovesModal.BuyRewardWithCoins", "wait 2");
			string shown = game.Show();
			Assert.Contains("refused: OutOfMovesModal.BuyRewardWithCoins has its button hidden or not interactable", game.Log.ToString());
			Assert.Contains("modal OutOfMovesModal", shown);
			Assert.Equal("0", Text(shown, "actionsOrTimerText"));
			Assert.Equal(5, GameManager.Instance.Coins);
		}
	}

	[Fact]
	public void OutOfMovesGivesThreeMovesForARewardedVideoAndTheFailedLevelExitsToTheMap() {
		using (var game = OutOfMoves()) {
			game.Run("call OutOfMovesModal.WatchVideoForReward");
			Assert.Equal(0, GameManager.Instance.Coins);
			PlayExtraMovesToFail(game);

			game.Run("call LevelOverModal.ExitSelf", "wait 3");
			string shown = game.Show();
			Assert.Contains("screen LevelSelectScreen", shown);
			Assert.DoesNotContain("modal", shown);
		}
	}

	[Fact]
	public void RetryAfterAFailedLevelStartsItAfresh() {
		using (var game = OutOfMoves()) {
			game.Run("call OutOfMovesModal.ExitGame", "wait 3");
			game.AwaitWordCounts();

			game.Run("call LevelOverModal.RetryLevel", "wait 4");
			string shown = game.Show();
			Assert.DoesNotContain("modal LevelOverModal", shown);
			Assert.Contains("screen InGameScreen", shown);
			Assert.Equal("10", Text(shown, "actionsOrTimerText"));
			Assert.Equal("0", Text(shown, "currentScoreText"));
			// The retried level plays: a word takes a move.
			SpellWhere(game, 3, 4, p => true);
			game.Run("wait 2");
			Assert.Equal("9", Text(game.Show(), "actionsOrTimerText"));
		}
	}

	[Fact]
	public void ExitButtonAsksFirstThenResumesOrLeavesToTheMap() {
		using (var game = AtLevel(2)) {
			game.Run("call InGameScreen.ShowExitGameModal", "wait 2");
			Assert.Contains("modal ExitGameModal", game.Show());
			Assert.False(GameManager.Instance.IsInGame);
			game.Run("call ExitGameModal.ResumeGame", "wait 2");
			string shown = game.Show();
			Assert.DoesNotContain("modal ExitGameModal", shown);
			Assert.True(GameManager.Instance.IsInGame);
			SpellWhere(game, 3, 4, p => true);
			game.Run("wait 2");
			Assert.Equal("9", Text(game.Show(), "actionsOrTimerText"));

			game.Run("call InGameScreen.ShowExitGameModal", "wait 2", "call ExitGameModal.ExitGame", "wait 3");
			shown = game.Show();
			Assert.Contains("screen LevelSelectScreen", shown);
			Assert.DoesNotContain("modal", shown);
			Assert.False(GameManager.Instance.IsInGame);
			// The level's touch handlers went with it: in the next level a word takes one move, not two.
			LevelManager.Instance.StartLevel(2); game.Run("wait 4");
			SpellWhere(game, 3, 4, p => true);
			game.Run("wait 2");
			Assert.Equal("9", Text(game.Show(), "actionsOrTimerText"));
		}
	}
}
