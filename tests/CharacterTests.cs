/*
 * Every test starts from AtMap, a fresh game at the level map with tutorials off, and drives it
 * through GameRun by typed lines ("call", "press", "wait") mixed with direct calls on the game's
 * managers. Results are read from the text Show prints, from manager state and, by reflection,
 * from private fields. Restart reopens the game on the same data folder, so an assertion after it
 * checks only what the save carried over; PassLevel2 comes before each restart because passing a
 * level is what saves.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Achievements, characters, costumes and the wardrobe, played through the host's scene.
public class CharacterTests {
	/// <summary>
	/// GetField with NonPublic | Instance finds only fields declared on the object's own runtime
	/// type, not private ones of a base class; a wrong name gives null and GetValue then throws.
	/// </summary>
	static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

	/// <summary>
	/// DisableTutorials sets the switch on TutorialManager.Instance, so it can only run once the
	/// constructor's Restart has started the scene.
	/// </summary>
	static GameRun AtMap() {
		var game = new GameRun();
		GameRun.DisableTutorials();
		game.Run("call LoginScreen.SkipTutorial", "call LoginScreen.GoToLevelSelect", "wait 5");
		return game;
	}

	/// <summary>
	/// The switch lives on the manager instance, so it is set again on whatever instance the new
	/// start leaves; unlike AtMap, no SkipTutorial is called.
	/// </summary>
	static void Restart(GameRun game) {
		game.Restart();
		GameRun.DisableTutorials();
		game.Run("call LoginScreen.GoToLevelSelect", "wait 5");
	}

	// Skips levels (the store's SkipLevel) and comes back to the map, as after a level.
	static void Skip(GameRun game, int levels) {
		// Each skip counts as a passed level: from level 1, four skips reach level 5 and thirteen
		// pass levels 1 to 13.
		for (int i = 0; i < levels; i++) { LevelManager.Instance.SkipLevel(); }
		// Reloading the map and waiting lets it open whatever modals the skipped levels earned.
		UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 5");
	}

	// Plays level 2 (Score Attack) to its end and goes on to the map; passing a level saves the game.
	static void PassLevel2(GameRun game) {
		LevelManager.Instance.StartLevel(2); game.Run("wait 4");
		game.PlayLevel();
		// A level that runs out of moves fails here, not at a later assertion.
		Assert.Contains("levelStatusText: COMPLETE", game.Show());
		game.Run("call LevelOverModal.NextLevel", "wait 5");
	}

	static Achievement Ach(string id) => AchievementManager.Instance.Achievements.First(a => a.Data.ID == id);
	/// <summary>
	/// Only rows active in the hierarchy count, so hidden rows are left out.
	/// </summary>
	static AchievementListItem[] Items() => Object.FindObjectsOfType<AchievementListItem>().Where(i => i.gameObject.activeInHierarchy).ToArray();
	static string[] Unlocked() => CharacterManager.Instance.UnlockedCostumeItems.Select(c => c.CostumeName).ToArray();

	[Fact]
	public void PlayAdvancesAchievementsAndACompletedOneIsCollectedForItsCoinsAfterTheEffectAndSaved() {
		using (var game = AtMap()) {
			PassLevel2(game);
			Assert.Equal(1, Ach("PSA").Progress);
			Assert.True(Ach("WC").Progress > 0 && Ach("UW").Progress > 0);
			Assert.True(Ach("M").Progress >= 1);

			// The achievements modal sorts its rows into sections, each with its progress.
			game.Run("call LevelSelectScreen.OpenAchievements", "wait 2");
			AchievementListItem scoreChaser = Items().First(i => i.Achievement.Data.ID == "PSA");
			Assert.Equal("inProgressSection", scoreChaser.transform.parent.parent.name);
			// One pass of level 2 gives PSA a progress of 1, shown against its goal as "1 / 3".
			Assert.Equal("1 / 3", Field<TMPro.TextMeshProUGUI>(scoreChaser, "progressLabel").text);
			Assert.Equal("notStartedSection", Items().First(i => i.Achievement.Data.ID == "PT").transform.parent.parent.name);
			game.Run("call AchievementsModal.CloseSelf", "wait 2");

			// Reaching level 5 completes "Fledgling": back on the map the collect modal offers it.
			Skip(game, 4);
			Assert.Contains("modal CollectAchievementsModal", game.Show());
			AchievementListItem fledgling = Items().Single(i => i.Achievement.Data.AchievementName == "Fledgling");
			int coins = GameManager.Instance.Coins;
			fledgling.CollectReward();
			// The coins are not added on the tap itself; after the three-second wait the same
			// check sees the 10 coins, and no CoinsVFX is left.
			Assert.Equal(coins, GameManager.Instance.Coins);
			game.Run("wait 3");
			Assert.Equal(coins + 10, GameManager.Instance.Coins);
			Assert.Empty(Object.FindObjectsOfType<CoinsVFX>());
			// An effect placed under another object takes that object's layer.
			var vfx = Object.Instantiate(Field<GameObject>(fledgling, "collectCoinVFX")).GetComponent<CoinsVFX>();
			vfx.Activate(new GameObject("effectParent") { layer = 5 });
			Assert.Equal(5, vfx.gameObject.layer);
			Object.Destroy(vfx.gameObject);
			Assert.DoesNotContain("modal CollectAchievementsModal", game.Show());
			// Collecting Fledgling moves LP on to its next tier, Flyer.
			Assert.Equal("Flyer", Ach("LP").Data.AchievementName);

			PassLevel2(game);
			Restart(game);
			// These counts are read after the restart, so they came from the save that the second
			// pass wrote.
			Assert.Equal(2, Ach("PSA").Progress);
			Assert.Equal(1, Ach("A").Progress);
			game.Run("call LevelSelectScreen.OpenAchievements", "wait 2");
			Assert.Equal("Flyer", Items().First(i => i.Achievement.Data.ID == "LP").Achievement.Data.AchievementName);
		}
	}

	[Fact]
	public void ACharacterUnlocksAtItsLevelAndTheChosenOneIsSavedAndItsPowerIsUsed() {
		using (var game = AtMap()) {
			Skip(game, 13);
			// Thirteen skips are one short: Owl Capone unlocks only when level 14 is passed, by
			// the next skip.
			Assert.DoesNotContain("modal CharacterUnlockedModal", game.Show());
			Assert.True(CharacterManager.Instance.Characters[1].IsLocked);

			Skip(game, 1);
			string shown = game.Show();
			Assert.Contains("modal CharacterUnlockedModal", shown);
			Assert.Contains("nameLabel: Owl Capone", shown);
			game.Run("call CharacterUnlockedModal.ViewPowers", "wait 2");
			shown = game.Show();
			Assert.Contains("characterNameLabel: Owl Capone", shown);
			Assert.Contains("powerUpDescription: Four-letter words make small bombs.", shown);
			game.Run("call WardrobeModal.CloseSelf", "wait 2");

			PassLevel2(game);
			Restart(game);
			Assert.Equal("Owl Capone", CharacterManager.Instance.SavedCharacter.CharacterName);
			LevelManager.Instance.StartLevel(2); game.Run("wait 4");
			// The restart loaded Owl Capone as the saved owl, and a started level takes its power
			// from him.
			Assert.IsType<BombPower>(GameManager.Instance.Game.Power);
		}
	}

	[Fact]
	public void CostumesUnlockByLevelByStoreAndByAchievementAndTheWardrobeEquipsOne() {
		using (var game = AtMap()) {
			Assert.Equal(new[] { "Classic" }, Unlocked());

			// Passing level 5 unlocks the Top Hat.
			Skip(game, 5);
			Assert.Contains("costumeNameLabel: Top Hat", game.Show());
			game.Run("call CostumeUnlockedModal.WearItNow", "wait 2");
			Assert.Equal("Top Hat", CharacterManager.Instance.CurrentCostume.CostumeName);
			// Collecting the LP reward here adds its 10 coins, which with the 140 added next make
			// the Bow Tie's cost; the store leaving 0 coins shows the whole sum was spent.
			Items().Single(i => i.Achievement.Data.ID == "LP").CollectReward();
			game.Run("wait 3");

			// The Bow Tie is bought in the store's other tab.
			GameManager.Instance.AddCoins(140); game.Run("call LevelSelectScreen.OpenCoinStore", "call StoreModal.OpenOther", "wait 1", "call CostumeStoreItem.InitiatePurchase", "wait 2");
			Assert.Equal(0, GameManager.Instance.Coins);
			Assert.Contains("costumeNameLabel: Bow Tie", game.Show());
			game.Run("call CostumeUnlockedModal.CloseSelf", "wait 2");

			// The Scarf is the reward of the word of the day achievement.
			AchievementManager.Instance.UpdateAchievementProgressByID("WOTD", 3); game.Run("call LevelSelectScreen.OpenAchievements", "wait 2");
			Items().First(i => i.Achievement.Data.ID == "WOTD").CollectCostume();
			game.Run("wait 2");
			Assert.Contains("costumeNameLabel: Scarf", game.Show());
			game.Run("call CostumeUnlockedModal.CloseSelf", "wait 2", "call AchievementsModal.CloseSelf", "wait 2");
			// Sorting makes the check independent of the order in which costumes were unlocked.
			Assert.Equal(new[] { "Bow Tie", "Classic", "Scarf", "Top Hat" }, Unlocked().OrderBy(n => n));

			// The wardrobe shows each costume's lock state; a locked one tells how to get it, an unlocked one is worn.
			game.Run("call LevelSelectScreen.OpenWardrobe", "wait 2");
			// ToDictionary throws on a repeated name; the last test checks the five names are
			// distinct.
			var cells = Object.FindObjectsOfType<CostumeListItem>().ToDictionary(c => Field<CostumeData>(c, "costumeItem").CostumeName);
			// The worn Top Hat's button takes no tap.
			Assert.False(Field<UnityEngine.UI.Button>(cells["Top Hat"], "button").interactable);
			// A cell is tapped by its pooled name, such as CostumeListItem_2.
			game.Run("press " + cells["Crown"].name.Replace(' ', '_'));
			Assert.Contains("tooltipLabel: Pass Level 45.", game.Show());
			game.Run("press " + cells["Scarf"].name.Replace(' ', '_'));
			Assert.Equal("Scarf", CharacterManager.Instance.CurrentCostume.CostumeName);
			// Wearing the Scarf puts at least one child under the wardrobe owl's Neckwear.
			Assert.NotEmpty(Object.FindObjectOfType<WardrobeModal>().GetComponentsInChildren<Character>().Single().Neckwear.Cast<Transform>());
			// Reopened, the wardrobe hides the tooltip with its label.
			game.Run("call WardrobeModal.CloseSelf", "wait 2", "call LevelSelectScreen.OpenWardrobe", "wait 2");
			Assert.DoesNotContain("tooltipLabel", game.Show());
			game.Run("call WardrobeModal.CloseSelf", "wait 2");

			PassLevel2(game);
			Restart(game);
			Assert.Equal("Scarf", CharacterManager.Instance.CurrentCostume.CostumeName);
			Assert.Contains("Bow Tie", Unlocked());
		}
	}

	[Fact]
	public void EveryCharacterShipsWithItsOwnPowerAndAFreeCostumeIsWornFromTheStart() {
		using (var game = AtMap()) {
			Assert.Equal("Classic", CharacterManager.Instance.CurrentCostume.CostumeName);
			Assert.Equal(5, CharacterManager.Instance.Costumes.Select(c => c.CostumeName).Distinct().Count());
			var characters = CharacterManager.Instance.Characters.ToList();
			Assert.Equal(new[] { "Owlbert", "Owl Capone", "Spectre", "Zeus", "Hoodini" }, characters.Select(c => c.CharacterName));
			Assert.All(characters, c => Assert.False(string.IsNullOrEmpty(c.PowerDescription)));
		}
	}

	// The slips mended: the wardrobe's arrows, the game-complete costume, and a collect modal
	// closed by another modal that kept its handler and its flag.
	[Fact]
	public void SlipsOnThePathAreMended() {
		using (var game = AtMap()) {
			// Moving to the next owl shows the locked one without changing the saved character.
			game.Run("call LevelSelectScreen.OpenWardrobe", "wait 2", "call WardrobeModal.ChangeCharacter True", "wait 1");
			string shown = game.Show();
			Assert.Contains("characterNameLabel: ???", shown);
			Assert.Contains("powerUpDescription: Pass level 14 to unlock this character.", shown);
			Assert.Equal("Owlbert", CharacterManager.Instance.SavedCharacter.CharacterName);
			// The costume grid takes no tap while a locked owl is shown.
			string crown = Object.FindObjectsOfType<CostumeListItem>().First(c => Field<CostumeData>(c, "costumeItem").CostumeName == "Crown").name.Replace(' ', '_');
			game.Run("press " + crown);
			// The refusal is written to the log, not thrown.
			Assert.Contains("refused: " + crown + " is hidden or not interactable", game.Log.ToString());
			game.Run("call WardrobeModal.ChangeCharacter False", "wait 1");
			Assert.Contains("characterNameLabel: Owlbert", game.Show());
			game.Run("call WardrobeModal.CloseSelf", "wait 2");

			// A progress of 5 completes UH, and the reloaded map offers it in the collect modal.
			AchievementManager.Instance.UpdateAchievementProgressByID("UH", 5); UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");
			Assert.Contains("modal CollectAchievementsModal", game.Show());
			// Another modal is opened and closed over the collect modal before the map reloads;
			// collecting must still work afterwards.
			UIManager.Instance.LoginWithFacebookModal.OpenSelf(true); game.Run("wait 2", "call LoginWithFacebookModal.CloseSelf", "wait 2"); UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");
			Items().Single().CollectReward();
			game.Run("wait 3");
			Assert.DoesNotContain("modal CollectAchievementsModal", game.Show());
			// A fresh game starts with no coins, so 10 is exactly the one reward.
			Assert.Equal(10, GameManager.Instance.Coins);

			// Forty-four skips pass level 44 and open a character notice; the next skip passes
			// level 45, which unlocks the Crown.
			Skip(game, 44);
			game.Run("call CharacterUnlockedModal.CloseSelf", "wait 2");
			Skip(game, 1);
			Assert.Contains("costumeNameLabel: Crown", game.Show());
			Assert.Contains("Crown", Unlocked());
			// Closed, the Crown's notice no longer holds back the collect-achievements prompt.
			game.Run("call CostumeUnlockedModal.CloseSelf", "wait 2");
			// Closing the costume notice must clear the map's flag, or the collect prompt would
			// stay held back.
			Assert.False(Field<bool>(UIManager.Instance.LevelSelectScreen, "hasUnlockedNewCostume"));
		}
	}

	[Fact]
	public void CollectingATierWhoseNextTierIsAlreadyReachedOffersTheNextOneOnTheNextVisit() {
		using (var game = AtMap()) {
			// A progress of 15 reaches both the first and the second LP tier at once, yet the
			// modal offers one row.
			AchievementManager.Instance.UpdateAchievementProgressByID("LP", 15); UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");
			Items().Single().CollectReward();
			game.Run("wait 3"); UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");
			Assert.Contains("modal CollectAchievementsModal", game.Show());
			Assert.Equal("Flyer", Items().Single().Achievement.Data.AchievementName);
			Items().Single().CollectReward();
			game.Run("wait 3");
			// Fledgling's 10 coins plus Flyer's 25 make 35, and A counts the two collections.
			Assert.Equal(35, GameManager.Instance.Coins);
			Assert.Equal("High Flyer", Ach("LP").Data.AchievementName);
			Assert.Equal(2, Ach("A").Progress);
		}
	}

	[Fact]
	public void ASavedCostumeThatIsNotUnlockedFallsBackToAnUnlockedOne() {
		using (var game = AtMap()) {
			PassLevel2(game);
			// Quitting saves: the save is changed once the game is gone. The -1 saved for a default owl outside the list loads it.
			Engine.Quit(); Engine.Reset();
			string path = System.IO.Path.Combine(game.DataDir, "save.json");
			var save = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(path));
			// The character's save object is the one nested object that has a CCo key.
			var character = save.Properties().Select(p => p.Value).OfType<Newtonsoft.Json.Linq.JObject>().First(o => o["CCo"] != null);
			character["CCo"] = "4";
			character["SCh"] = "-1";
			System.IO.File.WriteAllText(path, save.ToString());
			Restart(game);
			// Neither edited value is taken as it stands: an unlocked costume and Owlbert are
			// loaded instead.
			Assert.Equal("Classic", CharacterManager.Instance.CurrentCostume.CostumeName);
			Assert.Equal("Owlbert", CharacterManager.Instance.SavedCharacter.CharacterName);
		}
	}
}
