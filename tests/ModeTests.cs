using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

// Playing a level in each mode: the words spelled, each referee's objective, its win and its loss.
public class ModeTests {
	// Tutorials off (TutorialManager's own setting), then the level, still locked, started through LevelManager as the level details modal does.
	static string StartLevel(GameRun game, int id) {
		GameRun.DisableTutorials();
		game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 3");
		// A fixed grid each run (the play below wins and loses on almost any, but not on every one).
		UnityEngine.Random.InitState(1);
		LevelManager.Instance.StartLevel(id); game.Run("wait 1");
		string pregame = game.Show();
		game.Run("wait 3");
		return pregame;
	}


	// Every dictionary word of 3+ letters the grid holds now, with the tiles of one path for it.
	static List<(string word, List<Tile> path)> GridWords() {
		var tiles = Commands.Tiles();
		var trie = WordManager.Instance.DictionaryTrie;
		var found = new List<(string, List<Tile>)>();
		void Walk(Tile at, string prefix, List<Tile> path) {
			prefix += at.LetterChar;
			if (!trie.IsValidPrefix(prefix)) { return; }
			path = path.Append(at).ToList();
			if (prefix.Length >= 3 && trie.IsValidWord(prefix)) { found.Add((prefix, path)); }
			foreach (Tile next in tiles.Where(t => !path.Contains(t) && Math.Abs(t.Column - at.Column) <= 1 && Math.Abs(t.Row - at.Row) <= 1)) {
				Walk(next, prefix, path);
			}
		}
		foreach (Tile tile in tiles) { Walk(tile, "", new List<Tile>()); }
		return found;
	}

	static void Drag(GameRun game, List<Tile> path) {
		Commands.Drag(path.Select(t => t.Column + "," + t.Row).ToArray());
		game.Run("wait 3");
	}

	// Spells the word that ranks highest among those allowed; null if there is none.
	static string Spell(GameRun game, Func<(string word, List<Tile> path), bool> allowed, Func<(string word, List<Tile> path), int> rank) {
		// Not the word of the day, whose reward would open its modal over the level.
		var words = GridWords().Where(w => w.word != WordManager.Instance.WordOfTheDay.ToUpper()).Where(allowed).ToList();
		if (words.Count == 0) { return null; }
		var best = words.OrderByDescending(rank).First();
		Drag(game, best.path);
		return best.word;
	}

	// Plays until the level is over or the out-of-moves offer comes.
	static void Play(GameRun game, Func<(string word, List<Tile> path), bool> allowed, Func<(string word, List<Tile> path), int> rank) {
		for (int i = 0; i < 40 && GameManager.Instance.IsInGame && !UIManager.Instance.ScreenManager.HasModalOpen && Spell(game, allowed, rank) != null; i++) { }
	}

	static bool Any((string word, List<Tile> path) w) => true;
	static int Longest((string word, List<Tile> path) w) => w.word.Length;
	static int Shortest((string word, List<Tile> path) w) => -w.word.Length;
	static int Whichever((string word, List<Tile> path) w) => 0;

	// Runs until the level over modal shows (the bonus for moves or seconds left counts up first); returns what it shows.
	static string AwaitEnd(GameRun game) {
		for (int i = 0; i < 120 && !UIManager.Instance.LevelOverModal.gameObject.activeInHierarchy; i++) { game.Run("wait 1"); }
		game.Run("wait 3");
		game.AwaitWordCounts();
		return game.Show();
	}

	// Out of moves: the offer comes, the player leaves, the level fails.
	static void AssertOutOfMovesThenFails(GameRun game) {
		Assert.Contains("modal OutOfMovesModal", game.Show());
		game.Run("call OutOfMovesModal.ExitGame");
		Assert.Contains("levelStatusText: FAILED", AwaitEnd(game));
	}

	static int Score() => int.Parse(Text("currentScoreText"));
	static string Text(string name) => UIManager.Instance.InGameScreen.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.name == name).text;

	static int LetterSum(string word) => word.Sum(c => GameManager.Instance.GetLetterScore(c));

	// A word of the level's topic, spelled as it is or in another form.
	static bool IsTopicWord(string word) {
		var topic = GameManager.Instance.CurrentLevel.Topic.AllTopicWords;
		return topic.Contains(word.ToLower()) || topic.Contains(DictionaryManager.Instance.TryFindBaseForm(word.ToLower()));
	}

	[Fact]
	public void ScoreAttackScoresValidWordsKeepsInvalidOnesCountsMovesLightsStarsAndEnds() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Reach 90 points", StartLevel(game, 2));
			var tiles = Commands.Tiles();
			Assert.Equal(25, tiles.Count);
			Assert.All(tiles, t => Assert.InRange(t.LetterChar, 'A', 'Z'));

			// Three neighbours that spell nothing: no score, no move, the same tiles.
			var trie = WordManager.Instance.DictionaryTrie;
			var row = tiles.Where(t => t.Row == 0).OrderBy(t => t.Column).ToList();
			var bad = Enumerable.Range(0, 3).Select(i => row.Skip(i).Take(3).ToList()).First(p => !trie.IsValidWord(string.Concat(p.Select(t => t.LetterChar))));
			string before = string.Concat(Commands.Tiles().OrderBy(t => t.Row * 10 + t.Column).Select(t => t.LetterChar));
			Drag(game, bad);
			Assert.Equal(0, Score());
			Assert.Equal("10", Text("actionsOrTimerText"));
			Assert.Equal(before, string.Concat(Commands.Tiles().OrderBy(t => t.Row * 10 + t.Column).Select(t => t.LetterChar)));

			// A word with no special tile and no topic word scores its letters plus the length bonus.
			var word = GridWords().Where(w => w.path.All(t => t.SpecialEffect == null) && !IsTopicWord(w.word))
				.OrderByDescending(w => w.word.Length).First();
			Drag(game, word.path);
			Assert.Equal(LetterSum(word.word) + GameManager.GetLengthBonusScore(word.word), Score());
			Assert.Equal("9", Text("actionsOrTimerText"));
			Assert.Equal(25, Commands.Tiles().Count);
			Assert.All(Commands.Tiles(), t => Assert.False(t.IsVanished));

			// Playing on: the stars light at the level's targets, the level is won.
			Play(game, Any, Longest);
			int score = Score();
			var stars = UIManager.Instance.InGameScreen.GetComponentsInChildren<ProgressBarStar>(true);
			int[] targets = GameManager.Instance.CurrentLevel.StarTargets;
			Assert.Equal(Enumerable.Range(0, 3).Select(i => score >= targets[i]), stars.Select(s => s.IsReached));
			Assert.True(score >= 90);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			StartLevel(game, 2);
			Play(game, w => !IsTopicWord(w.word), w => -LetterSum(w.word) * 10 - w.word.Length);
			Assert.True(Score() < 90);
			AssertOutOfMovesThenFails(game);
		}
	}

	[Fact]
	public void DoubleAndTripleWordTilesMultiplyTheLettersNotTheBonus() {
		using (var game = new GameRun()) {
			StartLevel(game, 2);
			var word = GridWords().Where(w => !IsTopicWord(w.word)).OrderByDescending(w => w.word.Length).First();
			word.path[0].UpdateTileType(TileType.DoubleWord);
			word.path[1].UpdateTileType(TileType.TripleWord);
			game.Run("wait 1");
			Drag(game, word.path);
			// The first multiplier replaces 1, the next adds: 2 then 2 + 3.
			Assert.Equal(LetterSum(word.word) * 5 + GameManager.GetLengthBonusScore(word.word), Score());
		}
	}

	[Fact]
	public void TimeTrialCountsWordsWhileTheTimerRunsDown() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Spell 12 words in 2 minutes", StartLevel(game, 27));
			string start = Text("actionsOrTimerText");
			game.Run("wait 10");
			Assert.True(string.CompareOrdinal(Text("actionsOrTimerText"), start) < 0);
			Play(game, Any, Shortest);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			StartLevel(game, 27);
			Assert.NotNull(Spell(game, Any, Shortest));
			for (int i = 0; i < 130 && !UIManager.Instance.TimesUpModal.gameObject.activeInHierarchy; i++) { game.Run("wait 1"); }
			Assert.Contains("modal TimesUpModal", game.Show());
			Assert.Equal("0:00", Text("actionsOrTimerText"));
			Assert.Contains("levelStatusText: FAILED", AwaitEnd(game));
		}
	}

	[Fact]
	public void TileBlastCountsTheTilesUsed() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Use 30 tiles", StartLevel(game, 7));
			Assert.NotNull(Spell(game, w => w.word.Length == 4, Whichever));
			Assert.EndsWith(" 4/30", Text("goalOrHighScoreText"));
			Play(game, Any, Longest);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			// 12 moves of three tiles fall short of 40.
			StartLevel(game, 17);
			Play(game, w => w.word.Length == 3, Whichever);
			Assert.EndsWith(" 36/40", Text("goalOrHighScoreText"));
			AssertOutOfMovesThenFails(game);
		}
	}

	[Fact]
	public void WordLengthCountsOnlyWordsOfTheTargetLength() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Spell 5 words using 5 tiles", StartLevel(game, 13));
			Assert.NotNull(Spell(game, w => w.word.Length == 4, Whichever));
			Assert.EndsWith(" 0/5", Text("goalOrHighScoreText"));
			Assert.NotNull(Spell(game, w => w.word.Length >= 5, Shortest));
			Assert.EndsWith(" 1/5", Text("goalOrHighScoreText"));
			Play(game, Any, Longest);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			StartLevel(game, 13);
			Play(game, w => w.word.Length < 5, Whichever);
			AssertOutOfMovesThenFails(game);
		}
	}

	static int Covered(string word) {
		var unused = GameManager.Instance.Game.HangmanHelper.GetUnusedLetters();
		int n = 0;
		foreach (char c in word) { if (unused.Remove(c.ToString())) { n++; } }
		return n;
	}

	[Fact]
	public void HangmanTeachesTheTargetWordsLetterByLetter() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Teach Owlbert 3 target words", StartLevel(game, 23));
			var referee = (HangmanReferee)GameManager.Instance.Game.Referee;
			Assert.Equal("bread", referee.CurrentTargetWord);
			Assert.Equal(5, GameManager.Instance.Game.HangmanHelper.GetUnusedLetters().Count);
			Assert.Contains("  tray: B:NotUsed R:NotUsed E:NotUsed A:NotUsed D:NotUsed", game.Show());
			Assert.NotNull(Spell(game, w => Covered(w.word) is > 0 and < 5, w => Covered(w.word) * 100 - w.word.Length));
			Assert.InRange(GameManager.Instance.Game.HangmanHelper.GetUnusedLetters().Count, 1, 4);
			Play(game, Any, w => Covered(w.word) * 100 - w.word.Length);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			StartLevel(game, 23);
			Play(game, Any, w => -Covered(w.word));
			Assert.DoesNotContain(" 3/3", Text("goalOrHighScoreText"));
			AssertOutOfMovesThenFails(game);
		}
	}

	// The referee's two marked tiles.
	static bool IsBuddy(Tile tile) => new[] { "tileA", "tileB" }.Any(f => typeof(BuddyTileReferee).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance.Game.Referee) == tile);

	[Fact]
	public void BuddyTilesPairWhenOneWordUsesBoth() {
		using (var game = new GameRun()) {
			Assert.Contains("objectiveText: Pair 3 buddy tiles", StartLevel(game, 30));
			Assert.Equal(2, Commands.Tiles().Count(IsBuddy));
			Assert.Contains("  BuddyEgg: " + string.Join(" ", Commands.Tiles().Where(IsBuddy).Select(t => t.Column + "," + t.Row)), game.Show());
			// A word through one buddy moves that one near the other; one beside them brings new letters round them.
			Play(game, Any, w => w.path.Count(IsBuddy) * 1000 + w.path.Count(t => Commands.Tiles().Any(b => IsBuddy(b) && Math.Abs(b.Column - t.Column) <= 1 && Math.Abs(b.Row - t.Row) <= 1)) * 10 - w.word.Length);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
		}
		using (var game = new GameRun()) {
			StartLevel(game, 30);
			// Not both in one word, and no bomb, whose blast would count as part of the word.
			Play(game, w => w.path.Count(IsBuddy) < 2 && w.path.All(t => t.SpecialEffect == null), w => -w.path.Count(IsBuddy));
			Assert.EndsWith(" 0/3", Text("goalOrHighScoreText"));
			AssertOutOfMovesThenFails(game);
		}
	}

	[Fact]
	public void ATopicWordGivesItsBonusAndIsKeptInTheTopicsCompletedWords() {
		using (var game = new GameRun()) {
			StartLevel(game, 1);
			Topic topic = GameManager.Instance.CurrentLevel.Topic;
			var word = GridWords().First(w => topic.AllTopicWords.Contains(w.word.ToLower()) && w.path.All(t => t.SpecialEffect == null));
			Drag(game, word.path);
			int expected = LetterSum(word.word) + GameManager.GetLengthBonusScore(word.word) + 10 * word.word.Length;
			Assert.Equal(expected, Score());
			Assert.Equal("+" + expected, Text("wordOverlayText"));
			Assert.Contains(word.word.ToLower(), topic.CompletedTopicWords);

			// Saved with the level won.
			Play(game, Any, Longest);
			Assert.Contains("levelStatusText: COMPLETE", AwaitEnd(game));
			game.Run("call LevelOverModal.NextLevel", "wait 5");
			game.Restart();
			Assert.Contains(word.word.ToLower(), LevelManager.Instance.Topics[0].CompletedTopicWords);
		}
	}
}
