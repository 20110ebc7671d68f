using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, in a fresh data folder, and runs typed lines on it.
public sealed class GameRun : IDisposable {
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public readonly StringWriter Log = new StringWriter();

	public GameRun() {
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Environment.SetEnvironmentVariable("FB_USER", null);
		Engine.LogOutput = Log;
		Commands.Output = Log;
		Restart();
	}

	// A new start on the same data folder, as when the player quits and opens the game again.
	public void Restart() {
		Engine.Quit();
		GameScene.Start();
		// The same letters on every run.
		UnityEngine.Random.InitState(1);
		Engine.RunSeconds(3);
	}

	// TutorialManager's inspector switch that turns the tutorials off.
	public static void DisableTutorials() {
		typeof(TutorialManager).GetField("disableTutorial", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(TutorialManager.Instance, true);
	}

	public string Show() {
		int from = Log.GetStringBuilder().Length;
		Commands.Show();
		return Log.ToString().Substring(from);
	}

	public void Run(params string[] lines) {
		foreach (string line in lines) { Commands.Run(line); }
	}

	// Drags over the tiles that spell the word (neighbours in any of eight directions), if the grid holds it.
	public bool Spell(string word) {
		var tiles = Commands.Tiles();
		string[] Path(Tile at, int index, string[] path) {
			if (char.ToUpper(word[index]) != at.LetterChar || path.Contains(at.Column + "," + at.Row)) { return null; }
			path = path.Append(at.Column + "," + at.Row).ToArray();
			if (index == word.Length - 1) { return path; }
			return tiles.Where(t => Math.Abs(t.Column - at.Column) <= 1 && Math.Abs(t.Row - at.Row) <= 1)
				.Select(t => Path(t, index + 1, path)).FirstOrDefault(p => p != null);
		}
		string[] cells = tiles.Select(t => Path(t, 0, new string[0])).FirstOrDefault(p => p != null);
		if (cells == null) { return false; }
		Commands.Drag(cells);
		return true;
	}

	// Spells the longest dictionary word that the grid holds; false if none.
	public bool SpellAny() {
		if (words == null) {
			using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + System.IO.Path.Combine(DataDir, "dwdictionary.db") + ";Pooling=False")) {
				db.Open();
				var command = db.CreateCommand();
				command.CommandText = "SELECT word FROM words WHERE length(word) >= 3 ORDER BY length(word) DESC";
				using (var reader = command.ExecuteReader()) {
					words = new System.Collections.Generic.List<string>();
					while (reader.Read()) { words.Add(reader.GetString(0)); }
				}
			}
		}
		return words.Any(Spell);
	}
	System.Collections.Generic.List<string> words;

	// Plays words until the level is over (won or out of moves).
	public void PlayLevel() {
		for (int i = 0; i < 40 && GameManager.Instance.IsInGame && SpellAny(); i++) { Run("wait 3"); }
		Run("wait 8");
	}

	// A level's end counts its words in the dictionary on a worker thread (DictionaryManager.AddWordCounts): waits until
	// they are written, so that the data folder is not deleted under that thread.
	public void AwaitWordCounts() {
		for (int i = 0; i < 1000; i++) {
			using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + System.IO.Path.Combine(DataDir, "dwdictionary.db") + ";Mode=ReadOnly;Pooling=False")) {
				db.Open();
				var command = db.CreateCommand();
				command.CommandText = "SELECT count(*) FROM words WHERE count != 0";
				try {
					if (Convert.ToInt64(command.ExecuteScalar()) > 0) { Run("wait 0.1"); return; }
				} catch (Microsoft.Data.Sqlite.SqliteException) { }
			}
			System.Threading.Thread.Sleep(2);
		}
	}

	public void Dispose() {
		string exceptions = string.Join("\n", Engine.Exceptions.Select(e => e.ToString()));
		Engine.Reset();
		// The game writes word counts on a thread of its own: its transaction ends before the folder goes.
		string db = Path.Combine(DataDir, "dwdictionary.db");
		if (File.Exists(db)) {
			using (var connection = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + db + ";Pooling=False")) {
				connection.Open();
				var command = connection.CreateCommand();
				command.CommandText = "BEGIN IMMEDIATE; COMMIT;";
				command.ExecuteNonQuery();
			}
		}
		Directory.Delete(DataDir, true);
		Assert.True(exceptions.Length == 0, exceptions);
	}
}
