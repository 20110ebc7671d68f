/*
 * Tests for word definitions, the My Words and topic lists, the word of the day and its streak,
 * and settings and their saving. They also cover tutorials, music and the rate prompt. Private
 * fields are read and written through Get and Set, and PlaceWord writes a word onto neighbouring
 * tiles so that Spell can find it. Runs start either as a new player (FirstLevel, which logs in
 * and closes the first tutorial box) or directly in a level (Level). PlayFirstLevel and ExitToMap
 * then move between a level and the map. game.Restart checks what was saved, and fixed Random
 * seeds make the grid draws repeat.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MivoNor.Audio;
using MivoNor.UI;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Data = System.Collections.Generic.Dictionary<string, string>;

// Word features, settings, tutorials, sound and the small modals.
public class WordsAndSettingsTests {
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// Reads any instance field by name; a misspelt name makes GetField return null and the call
	/// throws.
	/// </summary>
	static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);
	static void Set(object o, string field, object value) => o.GetType().GetField(field, Any).SetValue(o, value);

	// Writes the word's letters on a chain of neighbouring tiles, so that the grid holds it.
	static void PlaceWord(string word) {
		// Depth-first search for word.Length distinct tiles, each a neighbour of the previous one,
		// diagonals included. Chain returns null from a dead end, and the first start tile that
		// yields a full path wins. Letters already on the tiles do not matter; they are
		// overwritten.
		var tiles = UnityEngine.Object.FindObjectsOfType<Tile>().ToList();
		Tile[] Chain(Tile at, Tile[] chain) {
			chain = chain.Append(at).ToArray();
			if (chain.Length == word.Length) { return chain; }
			return tiles.Where(t => !chain.Contains(t) && Math.Abs(t.Column - at.Column) <= 1 && Math.Abs(t.Row - at.Row) <= 1)
				.Select(t => Chain(t, chain)).FirstOrDefault(c => c != null);
		}
		// First throws when no tile starts a path of the word's length.
		Tile[] path = tiles.Select(t => Chain(t, new Tile[0])).First(c => c != null);
		for (int i = 0; i < word.Length; i++) { Set(path[i], "letterChar", char.ToUpper(word[i])); }
	}

	// A new player's first level with its first tutorial box closed.
	static GameRun FirstLevel() {
		var game = new GameRun();
		// Calling SkipTutorial and GoToLevelSelect as a new player leads straight into level 1.
		game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 8", "call TutorialModal.Close", "wait 2");
		return game;
	}

	// Plays the first level through its tutorial words to its end, and goes on to the map.
	static void PlayFirstLevel(GameRun game) {
		// Each tutorial word opens the next tutorial box, which is closed before the next word is
		// spelled.
		foreach (string word in new[] { "owls", "vowels", "spell" }) {
			Assert.True(game.Spell(word));
			game.Run("wait 3", "call TutorialModal.Close", "wait 2");
		}
		game.PlayLevel();
		game.Run("call LevelOverModal.NextLevel", "wait 5");
	}

	// From a level to the map through the exit modal.
	static void ExitToMap(GameRun game) {
		game.Run("call InGameScreen.ShowExitGameModal", "wait 2", "call ExitGameModal.ExitGame", "wait 5");
		Assert.Contains("screen LevelSelectScreen", game.Show());
	}

	// A level started directly, once its objectives box has gone.
	static GameRun Level(int id) {
		var game = new GameRun();
		// The eight-second wait lets the objectives box go, so the level is in play when the run
		// is returned.
		LevelManager.Instance.StartLevel(id); game.Run("wait 8");
		Assert.True(GameManager.Instance.IsInGame);
		return game;
	}

	[Fact]
	public void QuickDefineShowsTheDefinitionsOfAWordItsBaseFormOrTheNoDefinitionText() {
		using (var game = FirstLevel()) {
			// "storms" is shown under its base form STORM.
			UIManager.Instance.QuickDefineModal.DefineWord("storms"); game.Run("wait 0.1");
			string shown = game.Show();
			Assert.Contains("targetWord: STORM", shown);
			Assert.Contains("1. <indent=8%>Bad weather with strong wind and rain.</indent>", shown);
			// The modal pauses the level until ResumeGame.
			Assert.False(GameManager.Instance.IsInGame);
			// Sharing captures the screen to a file and hands it to the share sheet.
			game.Run("call QuickDefineModal.ShareDefinition");
			string screenshot = Path.Combine(game.DataDir, "share.png");
			// The file's first four bytes are compared with a fixed image header.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(screenshot).Take(4));
			Assert.Contains("Share screenshot: " + screenshot, game.Log.ToString());
			game.Run("call QuickDefineModal.ResumeGame");
			Assert.True(GameManager.Instance.IsInGame);

			UIManager.Instance.QuickDefineModal.DefineWord("spelling"); game.Run("wait 0.1");
			shown = game.Show();
			Assert.Contains("targetWord: SPELL", shown);
			// The expected text holds a noun section, an empty line, and then a verb section.
			Assert.Contains("noun</size></b> / 1. <indent=8%>A set of magic words.</indent> /  / <b><size=130%>verb", shown);
			game.Run("call QuickDefineModal.ResumeGame"); UIManager.Instance.QuickDefineModal.DefineWord("qwzx"); game.Run("wait 0.1");
			shown = game.Show();
			Assert.Contains("definitionLabel: Sorry, we don't have a definition for this word yet.", shown);
		}
	}

	[Fact]
	public void MyWordsShowsTheWordsSpelledWithTheirCountsFromTheDatabase() {
		using (var game = FirstLevel()) {
			PlayFirstLevel(game);
			game.Run("call LevelSelectScreen.OpenMyWords", "wait 1");
			string shown = game.Show();
			long total = DictionaryManager.Instance.GetTotalWordsSpelled(), unique = DictionaryManager.Instance.GetUniqueWordsSpelled();
			// The three tutorial words give at least three unique words, and the total can only be
			// equal or larger.
			Assert.True(unique >= 3 && total >= unique);
			Assert.Contains("totalWordsSpelled: " + total + " words spelled", shown);
			Assert.Contains("uniqueWordsSpelled: " + unique + " unique spelled", shown);
			string longest = GameManager.Instance.LongestWord;
			Assert.Contains("longestWordText: " + longest.ToUpper(), shown);
			Assert.Contains("longestWordLengthText: LONGEST WORD - " + longest.Length + " letters", shown);
		}
	}

	[Fact]
	public void SpellingTheWordOfTheDayPaysOnceADayAndKeepsTheStreak() {
		using (var game = Level(2)) {
			string word = WordManager.Instance.WordOfTheDay;
			UIManager.Instance.WordOfTheDayModal.OpenFromLevelSelect(); game.Run("wait 1");
			string shown = game.Show();
			// The word is expected in capitals, with the button naming it in its original case.
			Assert.Contains("wordOfTheDay: " + word.ToUpper() + "\n  buttonText: What does \"" + word + "\" mean?", shown);
			game.Run("call WordOfTheDayModal.CloseSelf", "wait 1");

			PlaceWord(word);
			Assert.True(game.Spell(word));
			game.Run("wait 2");
			shown = game.Show();
			Assert.Contains("headText: You spelled the word of the day:", shown);
			Assert.Contains("buttonText: Collect 10 <sprite name=\"Icon - Coin\">", shown);
			int coins = GameManager.Instance.Coins;
			game.Run("call WordOfTheDayModal.FooterButtonPressed", "wait 1");
			// Collecting pays 10 coins once.
			Assert.Equal(coins + 10, GameManager.Instance.Coins);
			UIManager.Instance.WordOfTheDayModal.OpenFromLevelSelect(); game.Run("wait 1");
			Assert.Contains("headText: Well done! You spelled today's word of the day. Check back tomorrow.", game.Show());
			// Once paid, the button defines the word.
			game.Run("call WordOfTheDayModal.FooterButtonPressed", "wait 1");
			Assert.Equal(coins + 10, GameManager.Instance.Coins);
			Assert.Contains("targetWord: " + word.ToUpper(), game.Show());
		}
		// A month's list shorter than today leaves no word of the day: its placeholder is never laid on the grid.
		using (var game = new GameRun()) {
			// The private field is set to the placeholder, and seed 13 fixes the grid draw so that
			// the run repeats.
			Set(WordManager.Instance, "wordOfTheDay", WordManager.NoWordOfTheDay);
			UnityEngine.Random.InitState(13);
			LevelManager.Instance.StartLevel(2); game.Run("wait 8");
			// No tile shows the '-' character.
			Assert.DoesNotContain(GridManager.Instance.AllTiles, t => t.LetterChar == '-');
		}
	}

	[Fact]
	public void ANewTopicOpensItsNoticeAndTheTopicWordsListShowsTheWordsFound() {
		using (var game = FirstLevel()) {
			Assert.True(game.Spell("owls"));
			game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			ExitToMap(game);

			// Fourteen skips and a map load bring a new character notice, which is closed first.
			for (int i = 0; i < 14; i++) { LevelManager.Instance.SkipLevel(); }
			UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 8", "call CharacterUnlockedModal.CloseSelf", "wait 2");
			// The fifteenth skip reaches level 16, the first level of Food.
			LevelManager.Instance.SkipLevel(); UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 8");
			Assert.Contains("topicUnlockedText: You just unlocked the Food topic!", game.Show());
			game.Run("call NewTopicModal.ShowCurrentTopicWords", "wait 2");
			Topic food = LevelManager.Instance.Topics[1];
			// Nothing in Food has been found yet, so the count starts at 0.
			Assert.Contains("subtitle: FOOD - 0/" + food.AllTopicWords.Count, game.Show());
			game.Run("call TopicWordsModal.ResumeGame", "wait 1");

			Topic animals = LevelManager.Instance.Topics[0];
			// Spelling "owls" credited "owl" to Animals.
			Assert.Contains("owl", animals.CompletedTopicWords);
			Assert.Contains("topicNumberText: ANIMALS\n  topicCompletionText: " + animals.CompletedTopicWords.Count + "/" + animals.AllTopicWords.Count, game.Show());
			UIManager.Instance.TopicWordsModal.OpenForTopic(animals);
			game.Run("wait 1");
			string shown = game.Show();
			Assert.Contains("subtitle: ANIMALS - " + animals.CompletedTopicWords.Count + "/" + animals.AllTopicWords.Count, shown);
			var owl = UnityEngine.Object.FindObjectsOfType<TopicWordListItem>().Single(i => Get<TMPro.TextMeshProUGUI>(i, "wordText").text == "OWL");
			// The word found in the level carries the new label in the list.
			Assert.True(Get<GameObject>(owl, "newLabel").activeSelf);
		}
	}

	[Fact]
	public void SettingsTogglesAreAppliedSavedAndShownAgainAndTheLinksOpen() {
		using (var game = FirstLevel()) {
			PlayFirstLevel(game);
			game.Run("call LevelSelectScreen.OpenSettings", "wait 1");
			string shown = game.Show();
			// Finishing level 1 makes level 2 the current level.
			Assert.Contains("currentLevelText: 2", shown);
			Assert.Contains("longestWordText: " + GameManager.Instance.LongestWord.ToUpper(), shown);

			game.Run("call SettingsModal.ToggleSfx False", "call SettingsModal.ToggleMusic False",
				"call SettingsModal.ToggleHapticFeedback False", "call SettingsModal.ToggleBatterySaver True");
			AudioMixer mixer = Get<AudioMixer>(AudioEngine.Instance, "mixer");
			foreach (string group in new[] { "Sfx_Group_Volume", "Music_Group_Volume", "Ambience_Group_Volume" }) {
				// Sfx and music off drive all three groups, ambience included, to −80.
				Assert.True(mixer.GetFloat(group, out float volume) && volume == -80f);
			}
			// The haptics switch is locked on a platform without haptics.
			Assert.Contains("refused: SettingsModal.ToggleHapticFeedback has its button hidden or not interactable", game.Log.ToString());
			// The refused switch leaves haptics on.
			Assert.True(HapticManager.Instance.IsEnabled);
			// Battery saver caps the frame rate at 30.
			Assert.Equal(30, Application.targetFrameRate);

			game.Run("call SettingsModal.GoToRateUs", "call SettingsModal.GoToFacebook");
			Assert.Contains("Application.OpenURL: market://details?id=com.example.owlsandvowels\n", game.Log.ToString());
			Assert.Contains("Application.OpenURL: https://www.facebook.com/examplewordgame/\n", game.Log.ToString());
			game.Run("call SettingsModal.DefineBestWord", "wait 1");
			Assert.Contains("targetWord: " + GameManager.Instance.HighestScoringWord.ToUpper(), game.Show());
			game.Run("call QuickDefineModal.ResumeGame", "call SettingsModal.DefineLongestWord", "wait 1");
			Assert.Contains("targetWord: " + GameManager.Instance.LongestWord.ToUpper(), game.Show());
			game.Run("call QuickDefineModal.ResumeGame", "call SettingsModal.CloseSelf", "wait 1");

			// Saved on close: a new start applies them and the switches show them.
			game.Restart();
			// The mixer is fetched again because the restart replaced the engine's objects.
			mixer = Get<AudioMixer>(AudioEngine.Instance, "mixer");
			Assert.True(mixer.GetFloat("Sfx_Group_Volume", out float sfx) && sfx == -80f);
			Assert.True(GameManager.Instance.BatterySaver);
			game.Run("call LoginScreen.GoToLevelSelect", "wait 5", "call LevelSelectScreen.OpenSettings", "wait 1");
			var settings = (SettingsModal)UIManager.Instance.SettingsModal;
			// The reopened switches show the saved state: sfx off, battery saver on.
			Assert.False(Get<CustomSlider>(settings, "sfxSlider").IsOn);
			Assert.True(Get<CustomSlider>(settings, "batterySaveSlider").IsOn);
			game.Run("call SettingsModal.ToggleSfx True");
			// Switching sfx back on sets its group to 0.
			Assert.True(mixer.GetFloat("Sfx_Group_Volume", out sfx) && sfx == 0f);
		}
	}

	[Fact]
	public void AModeTutorialRunsAtItsLevelIsSavedAndTutorialsCanBeSwitchedOff() {
		using (var game = new GameRun()) {
			LevelManager.Instance.StartLevel(4); game.Run("wait 3");
			Assert.Contains("tutorial TutorialModal", game.Show());
			Assert.False(GameManager.Instance.IsInGame);
			// Level 4 opens the score-attack tutorial at its first step, and play waits until it
			// closes.
			Assert.Equal(TutorialScoreAttack.Step1, TutorialManager.Instance.ScoreAttackStep);
			// A box of two pages without a character, as Init and Close allow, turns its page, then closes.
			var box = UnityEngine.Object.FindObjectOfType<TutorialModal>();
			// The box is turned into a two-page box without a character, and Init applies that
			// before the first Close.
			Set(box, "characterOccurance", null); Set(box, "hasMultiplePages", true); Set(box, "pages", new System.Collections.Generic.List<GameObject> { new GameObject("page1"), new GameObject("page2") });
			box.Init(); game.Run("call TutorialModal.Close", "wait 2");
			// The first Close turned to the second page instead of closing.
			Assert.True(Get<System.Collections.Generic.List<GameObject>>(box, "pages")[1].activeSelf);
			Assert.Empty(Engine.Exceptions);
			game.Run("call TutorialModal.Close", "wait 2");
			Assert.True(GameManager.Instance.IsInGame);
			// The second Close ends the tutorial and starts play.
			Assert.Equal(TutorialScoreAttack.Complete, TutorialManager.Instance.ScoreAttackStep);
			ExitToMap(game);

			// Saved when the player quits, and loaded on the next start.
			game.Restart();
			Assert.Equal(TutorialScoreAttack.Complete, TutorialManager.Instance.ScoreAttackStep);

			// Switched off (its inspector switch): a first start goes to the map, a level shows its objectives.
			GameRun.DisableTutorials();
			game.Run("call LoginScreen.GoToLevelSelect", "wait 5");
			Assert.Contains("screen LevelSelectScreen", game.Show());
			LevelManager.Instance.StartLevel(4); game.Run("wait 1");
			string shown = game.Show();
			Assert.DoesNotContain("tutorial TutorialModal", shown);
			Assert.Contains("modal PregameModal", shown);
		}
		// Level 15's character-power tutorial (Owl Capone's small bombs): each word it asks for is on the grid, whatever
		// the refill draws (seed 9 once drew a grid without HEN), and more than half the target ends it.
		using (var game = new GameRun()) {
			// Seed 9 fixes the refill draws.
			UnityEngine.Random.InitState(9);
			LevelManager.Instance.StartLevel(15); game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			var words = TutorialManager.Instance.CharacterPowerLevelWords;
			Assert.True(game.Spell(words[0])); game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			Assert.True(game.Spell(words[1])); game.Run("wait 3");
			Assert.True(game.Spell(words[2])); game.Run("wait 3", "call TutorialModal.Close", "wait 2");
			Assert.True(game.Spell(words[3])); game.Run("wait 3");
			// Any word is spelled, at most ten times, until the tutorial opens its closing box.
			for (int i = 0; i < 10 && TutorialManager.Instance.CurrentModal == null; i++) { Assert.True(game.SpellAny()); game.Run("wait 3"); }
			game.Run("call TutorialModal.Close", "wait 2");
			Assert.Equal(TutorialCharacterPowers.Complete, TutorialManager.Instance.CharacterPowerStep);
		}
	}

	// Level 45's active-power tutorial (Hoodini's hammer) is complete once the level is over, and saved.
	[Fact]
	public void TheActivePowerTutorialIsCompleteAtItsLevelsEndAndSaved() {
		using (var game = new GameRun()) {
			// The character must be Hoodini, whose hammer the level 45 tutorial teaches.
			CharacterManager.Instance.SetSpecificCharacter(CharacterManager.Instance.Characters.First(c => c.CharacterName == "Hoodini"));
			LevelManager.Instance.StartLevel(45);
			game.Run("wait 3", "call TutorialModal.Close", "wait 2", "call InGameScreen.UseCharacterPower", "drag 2,1", "press confirmSwapButton", "wait 8", "call TutorialModal.Close", "wait 2");
			// After the hammer and its box, the tutorial waits at Step4 until the level ends.
			Assert.Equal(TutorialActivePower.Step4, TutorialManager.Instance.ActivePowerStep);
			game.PlayLevel();
			Assert.Contains("modal LevelOverModal", game.Show());
			Assert.Equal(TutorialActivePower.Complete, TutorialManager.Instance.ActivePowerStep);
			game.Restart();
			Assert.Equal(TutorialActivePower.Complete, TutorialManager.Instance.ActivePowerStep);
		}
	}

	[Fact]
	public void MusicFollowsTheScreensModalsAndLevelEvents() {
		using (var game = new GameRun()) {
			AudioManager audio = AudioManager.Instance;
			var menuMusic = Get<System.Collections.Generic.List<AudioSource>>(audio, "levelSelectMusicSources");
			AudioSource inGame = Get<AudioSource>(audio, "inGameMusic");
			AudioMixer musicMixer = Get<AudioMixer>(audio, "musicMixer");
			// The menu music plays from the start, before any screen is left.
			Assert.All(menuMusic, s => Assert.True(s.isPlaying));

			game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 8");
			Assert.All(menuMusic, s => Assert.False(s.isPlaying));
			Assert.True(inGame.isPlaying);
			game.Run("call TutorialModal.Close", "wait 2"); UIManager.Instance.QuickDefineModal.DefineWord("owls"); game.Run("wait 1");
			// While the definition modal is open, music drops to −8 and is low-passed at 1200.
			Assert.True(musicMixer.GetFloat(AudioManager.MUSIC_VOLUME_PARAM, out float volume) && volume == -8f);
			Assert.True(musicMixer.GetFloat(AudioManager.MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, out float cutoff) && cutoff == 1200f);
			game.Run("call QuickDefineModal.ResumeGame", "wait 1");
			// Resuming lifts the cutoff back to 22000.
			Assert.True(musicMixer.GetFloat(AudioManager.MUSIC_LOWPASS_CUTOFF_FREQ_PARAM, out cutoff) && cutoff == 22000f);

			PlayFirstLevel(game);
			Assert.False(inGame.isPlaying);
			// After level 1 ends and the map opens, the menu music returns.
			Assert.All(menuMusic, s => Assert.True(s.isPlaying));
		}
	}

	[Fact]
	public void TheRatePromptLeadsToTheStoreOrTheFeedbackForm() {
		using (var game = FirstLevel()) {
			ExitToMap(game);

			// Level 10 asks for a rating when the owl gets there.
			for (int i = 0; i < 9; i++) { LevelManager.Instance.SkipLevel(); }
			UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 8");
			RateThisAppModal rate = UIManager.Instance.RateThisAppModal;
			Assert.Contains("modal RateThisAppModal", game.Show());
			game.Run("call RateThisAppModal.ShowFeedbackForm");
			// The feedback form replaces the question panel.
			Assert.True(Get<GameObject>(rate, "giveFeedbackPanel").activeSelf && !Get<GameObject>(rate, "questionPanel").activeSelf);
			game.Run("call RateThisAppModal.SendFeedback", "wait 1");
			Assert.Contains("Application.OpenURL: mailto:support@publisher.example?subject=Feedback", game.Log.ToString());
			Assert.DoesNotContain("modal RateThisAppModal", game.Show());
			// After feedback is sent, the prompt is not shown again.
			Assert.False(LevelManager.Instance.ShouldShowRateUs());

			UIManager.Instance.RateThisAppModal.Show(); game.Run("call RateThisAppModal.ShowRateGameQuestion");
			Assert.True(Get<GameObject>(rate, "rateUsPanel").activeSelf);
			game.Run("call RateThisAppModal.OpenRatingPopup", "wait 1");
			Assert.Contains("Application.OpenURL: market://details?id=com.example.owlsandvowels", game.Log.ToString());
		}
	}

	// The streak grows when yesterday's word was spelled and starts again after a missed day; the reward follows it.
	[Fact]
	public void TheWordOfTheDayStreakGrowsDayByDayAndRestartsAfterAGap() {
		using (var game = Level(2)) {
			string word = WordManager.Instance.WordOfTheDay;
			// Spelled 1 day ago, the streak of 2 grows to 3 and pays 14 coins. Spelled 2 days ago,
			// a day was missed, so the streak restarts at 1 and pays 10.
			foreach (var (daysAgo, streak, reward) in new[] { (1, 3, 14), (2, 1, 10) }) {
				// A save (as from the cloud) whose last word of the day was spelled daysAgo, on a streak of 2.
				MivoNor.Utils.SaveManager.Instance.ReplaceSaveData(new System.Collections.Generic.Dictionary<string, Data> {
					{ WordManager.Instance.UUID, new Data {
						{ "lastWOTDSpelled", DateTime.Now.AddDays(-daysAgo).ToFileTime().ToString() },
						{ "lastWOTDRewardCollected", DateTime.Now.AddDays(-daysAgo).ToFileTime().ToString() }, { "currentStreak", "2" } } } });
				// The replaced save marks today's word as not yet spelled.
				Assert.False(WordManager.Instance.HasSpelledWOTD);
				PlaceWord(word);
				Assert.True(game.Spell(word));
				game.Run("wait 2");
				string shown = game.Show();
				Assert.Equal(streak, WordManager.Instance.CurrentWOTDStreak);
				Assert.Contains("buttonText: Collect " + reward + " <sprite name=\"Icon - Coin\">", shown);
				if (streak > 1) { Assert.Contains("footText: You're on a " + streak + " day streak!", shown); }
				// The new streak is also what the word manager writes to its save.
				Assert.Equal(streak.ToString(), WordManager.Instance.Save()["currentStreak"]);
				game.Run("call WordOfTheDayModal.FooterButtonPressed", "wait 1");

				// Spelled again the same day: no second notice.
				PlaceWord(word);
				Assert.True(game.Spell(word));
				game.Run("wait 2");
				Assert.DoesNotContain("modal WordOfTheDayModal", game.Show());
			}
		}
	}
}
