/*
 * Tests for power-ups, character powers, the store, purchases, daily and video rewards, and the
 * failed-level offer. Each test starts either directly in a level (StartLevel, with a chosen
 * character) or on the map (OpenMap), and disposes the run with using. Letters, At, Grid and
 * Hinted read or overwrite tile letters through reflection, so a test can build a grid with a
 * known word or with none. Paid purchases only complete after FakeStore.CompleteNextPurchase names
 * the product, and persistence is checked with game.Restart. ComeBackAfter edits the save file
 * between a quit and a restart to fake a later day.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Power-ups, character powers, the store, rewards and ads.
public class StoreTests {
	static PowerUpManager PowerUps => GameManager.Instance.PowerUpManager;
	static PowerUpHelper Helper => UIManager.Instance.PowerUpHelper;
	static int Coins => GameManager.Instance.Coins;
	static bool AdsRemoved => AppAdvisory.Ads.AdsManager.Instance.AreAdsRemoved;
	static bool PowerReady => GameManager.Instance.Game.Power.CanActivelyUse();
	/// <summary>
	/// The tile's private letter field; writing it directly changes a tile's letter without the
	/// game's own placement, which Letters and the tests rely on.
	/// </summary>
	static readonly System.Reflection.FieldInfo letter = typeof(Tile).GetField("letterChar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

	/// <summary>
	/// First throws when no tile has that column and row, so a wrong coordinate fails the test at
	/// once.
	/// </summary>
	static Tile At(int column, int row) => GridManager.Instance.AllTiles.First(t => t.Column == column && t.Row == row);
	/// <summary>
	/// Letters ordered by column, then by row, so two calls give the same string only when every
	/// position holds the same letter.
	/// </summary>
	static string Grid() => string.Concat(GridManager.Instance.AllTiles.OrderBy(t => t.Column).ThenBy(t => t.Row).Select(t => t.LetterChar));
	/// <summary>
	/// Letters of the current hint in its own order, which the tests check against the dictionary
	/// as a word.
	/// </summary>
	static string Hinted() => string.Concat(PowerUps.CurrentHint.Select(t => t.LetterChar));
	/// <summary>
	/// Uses the last line of the dump whose trimmed text starts with the label and a colon, and
	/// returns what follows it. For example, "  coinText: 135" gives "135". Last throws when the
	/// label is absent.
	/// </summary>
	static string Shown(GameRun game, string label) => game.Show().Split('\n').Select(l => l.Trim()).Last(l => l.StartsWith(label + ": ")).Substring(label.Length + 2);

	// Puts a word on row 0 from column 0, and the given letter (if any) on every other tile.
	static void Letters(string word, char others = '\0') {
		// Example: Letters("tip") puts T, I, P at columns 0, 1 and 2 of row 0. With the default
		// '\0', the other tiles keep their letters; Letters("", 'Q') turns every tile into Q.
		foreach (Tile tile in GridManager.Instance.AllTiles) {
			if (tile.Row == 0 && tile.Column < word.Length) { letter.SetValue(tile, char.ToUpper(word[tile.Column])); }
			else if (others != '\0') { letter.SetValue(tile, others); }
		}
	}


	/// <summary>
	/// The character is set before the level starts so that the level runs with that character's
	/// power; the caller owns and disposes the returned run.
	/// </summary>
	static GameRun StartLevel(int id, string character = "Owlbert") {
		var game = new GameRun();
		CharacterManager.Instance.SetSpecificCharacter(CharacterManager.Instance.Characters.First(c => c.gameObject.name == character));
		LevelManager.Instance.StartLevel(id); game.Run("wait 3");
		return game;
	}

	/// <summary>
	/// Loads the map directly, without going through the login screen.
	/// </summary>
	static GameRun OpenMap() {
		var game = new GameRun();
		UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");
		return game;
	}

	// ---- Power-ups ----

	[Fact]
	public void HintSpendsOneAndShowsAWordOfTheGridThenOpensTheStoreWhenNoneAreLeft() {
		using (var game = StartLevel(2)) {
			// One hint is bought so that the call has exactly one to spend, which makes the count
			// of 0 afterwards prove it was spent.
			GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Hint, 1); game.Run("call PowerUpHelper.Hint");
			Assert.Equal(0, PowerUps.HintCount);
			Assert.True(WordManager.Instance.DictionaryTrie.IsValidWord(Hinted()), Hinted());
			game.Run("wait 2");
			// The tiles are marked only after the wait, so the marking is checked two seconds
			// after the call.
			Assert.All(PowerUps.CurrentHint, t => Assert.True(t.IsHint));
			// The running hint is stopped first; with no hints left, the next call is expected to
			// open the store instead.
			GameManager.Instance.PowerUpManager.StopHint(); game.Run("call PowerUpHelper.Hint");
			Assert.Contains("modal StoreModal", game.Show());
		}
		// A grid without words shows no hint and spends none.
		using (var game = StartLevel(2)) {
			// An empty word with 'Q' turns every tile into Q, so the grid holds no word.
			Letters("", 'Q');
			GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Hint, 1); game.Run("call PowerUpHelper.Hint");
			// The bought hint is still there because no word was found to show.
			Assert.Equal(1, PowerUps.HintCount);
		}
	}

	[Fact]
	public void AnIdlePlayerGetsAFreeHintAfterFiveToEightSeconds() {
		using (var game = StartLevel(2)) {
			// At 4.5 seconds of idling no tile is a hint yet; by 8.5 seconds one is, which
			// brackets the five-to-eight-second window.
			game.Run("wait 4.5");
			Assert.DoesNotContain(GridManager.Instance.AllTiles, t => t.IsHint);
			game.Run("wait 4");
			Assert.Contains(GridManager.Instance.AllTiles, t => t.IsHint);
			// The idle hint is free, so the count stays at its starting 0.
			Assert.Equal(0, PowerUps.HintCount);
		}
	}

	[Fact]
	public void ShuffleSpendsOneAndMovesTheTilesThenOpensTheStoreWhenNoneAreLeft() {
		using (var game = StartLevel(2)) {
			GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Shuffle, 1);
			string before = Grid();
			game.Run("call PowerUpHelper.Shuffle", "wait 3");
			Assert.Equal(0, PowerUps.ShuffleCount);
			Assert.NotEqual(before, Grid());
			// Sorted letters are equal, so the shuffle only moved tiles and kept the same letters.
			Assert.Equal(before.OrderBy(c => c), Grid().OrderBy(c => c));
			game.Run("call PowerUpHelper.Shuffle");
			Assert.Contains("modal StoreModal", game.Show());
		}
	}

	[Fact]
	public void SwapTakesTwoTilesAndSpendsOneOnConfirmButNothingOnCancel() {
		using (var game = StartLevel(2)) {
			GameManager.Instance.PowerUpManager.BuyPowerUp(PowerUpType.Swap, 1); game.Run("call PowerUpHelper.ShowSwapOptions", "drag 0,0", "drag 1,0");
			// Letters are read after both tiles are selected but before the cancel, so the next
			// check shows the cancel left them in place.
			char a = At(0, 0).LetterChar, b = At(1, 0).LetterChar;
			game.Run("press cancelSwapButton", "wait 2");
			Assert.Equal(1, PowerUps.SwapCount);
			Assert.Equal(a, At(0, 0).LetterChar);

			game.Run("call PowerUpHelper.ShowSwapOptions", "drag 0,0");
			// With only one tile chosen, the swap cannot be confirmed.
			Assert.False(Helper.ConfirmSwapButton.interactable);
			game.Run("drag 1,0", "press confirmSwapButton", "wait 3");
			Assert.Equal(0, PowerUps.SwapCount);
			// After the confirm the two letters have traded places.
			Assert.Equal(new[] { b, a }, new[] { At(0, 0).LetterChar, At(1, 0).LetterChar });
			Assert.False(PowerUps.IsSwappingTiles);
		}
	}

	[Fact]
	public void ShuffleIsFreeWhenNoWordCanBeSpelled() {
		using (var game = StartLevel(2)) {
			// Each tile's real letter and position are kept, so the grid can be restored after it
			// is made wordless.
			var real = GridManager.Instance.AllTiles.ToDictionary(t => t, t => (t.LetterChar, t.Column, t.Row));
			Letters("", 'Q');
			GridManager.Instance.ShuffleIfNoOptions();
			game.Run("wait 0.5");
			// The real letters are restored half a second after the check, so the shuffle goes on
			// over a playable grid.
			foreach (Tile tile in real.Keys) { letter.SetValue(tile, real[tile].LetterChar); }
			game.Run("wait 3");
			// At least one tile ended up away from its starting column and row, so the free
			// shuffle did run.
			Assert.Contains(real.Keys, t => (t.Column, t.Row) != (real[t].Column, real[t].Row));
			Assert.Equal(0, PowerUps.ShuffleCount);
			Assert.DoesNotContain("StoreModal", game.Show());
		}
	}

	[Fact]
	public void TheTopicHintTriesTheNextTileWhenABranchLeadsNowhere() {
		using (var game = StartLevel(2)) {
			// C at 1,1 with a dead-end O at 0,0, searched first, and C-O-W through 2,2 and 3,3; Q elsewhere.
			Letters("o", 'Q');
			foreach (var (column, row, c) in new[] { (1, 1, 'C'), (2, 2, 'O'), (3, 3, 'W') }) { letter.SetValue(At(column, row), c); }
			// The sort fixes the search order to column, then row. From C at 1,1 the O at 0,0 is
			// therefore tried first, but that O's other neighbours, 0,1 and 1,0, hold Q. The
			// search must step back and take the O at 2,2, which leads to W at 3,3.
			GridManager.Instance.AllTiles.Sort((a, b) => a.Column != b.Column ? a.Column - b.Column : a.Row - b.Row);
			Assert.Equal("COW", PowerUps.GetTopicWord());
		}
	}

	// ---- Character powers ----

	[Fact]
	public void SpectresFinalHintShowsAWordOnTheLastMoveWithoutSpendingAHint() {
		using (var game = StartLevel(2, "Spectre")) {
			// The power is not usable at the start of the level.
			Assert.False(PowerReady);
			// After ReduceRemainingUI(9) the power becomes usable; the test name ties this to the
			// last move.
			GameManager.Instance.Game.Referee.ReduceRemainingUI(9);
			Assert.True(PowerReady);
			game.Run("call InGameScreen.UseCharacterPower");
			Assert.True(WordManager.Instance.DictionaryTrie.IsValidWord(Hinted()), Hinted());
			// The shown word came from the power and not from the hint stock, which stays at 0.
			Assert.Equal(0, PowerUps.HintCount);
			Assert.False(PowerReady);
		}
	}

	[Fact]
	public void HoodinisHammerClearsTheRowAndColumnOfTheChosenTile() {
		using (var game = StartLevel(2, "Hoodini")) {
			var used = new List<(int, int)>();
			// Records each used tile's column and row. The handler is removed after the run so
			// that the static event keeps no reference to it.
			Tile.TileUsedDelegate count = t => used.Add((t.Column, t.Row));
			Tile.OnTileUsed += count;
			game.Run("call InGameScreen.UseCharacterPower", "drag 2,1", "press confirmSwapButton", "wait 8");
			Tile.OnTileUsed -= count;
			// Row 1 and column 2 of the five-by-five grid share one tile, so 5 + 5 − 1 = 9
			// distinct tiles are cleared.
			Assert.Equal(9, used.Distinct().Count());
			Assert.All(used, t => Assert.True(t.Item1 == 2 || t.Item2 == 1));
			Assert.False(PowerReady);
			// The grid accepts input again once the hammer is done.
			Assert.True(GridManager.Instance.IsInteractable);
		}
	}

	[Fact]
	public void CaponeBombsZeusExtraMovesAndOwlbertsTopicWordsReachTheGame() {
		using (var game = StartLevel(2, "Owl Capone")) {
			// BEAR is written on row 0, so the spelled word is known to be on the grid.
			Letters("bear");
			Assert.True(game.Spell("bear"));
			game.Run("wait 3");
			Assert.Contains(GridManager.Instance.AllTiles, t => t.SpecialEffect != null && t.SpecialEffect.Type == TileType.Bomb);
		}
		using (var game = StartLevel(2, "Zeus")) {
			game.Run("wait 5");
			// With Zeus the counter starts at 12, and one spelled word brings it to 11.
			Assert.Equal("12", Shown(game, "actionsOrTimerText"));
			Assert.True(game.SpellAny());
			game.Run("wait 3");
			Assert.Equal("11", Shown(game, "actionsOrTimerText"));
		}
		// Level 16 is in Food; cow is a word of Animals, a topic already reached.
		using (var game = StartLevel(16, "Owlbert")) {
			Letters("cow");
			Assert.True(game.Spell("cow"));
			game.Run("wait 3");
			// The word is credited to Animals even though the level belongs to Food.
			Assert.Contains("cow", LevelManager.Instance.Topics.First(t => t.TopicName == "Animals").CompletedTopicWords);
		}
	}

	// ---- Store ----

	[Fact]
	public void PowerUpPacksAndCostumesAreBoughtWithCoinsAndSavedButRefusedWithTooFew() {
		using (var game = OpenMap()) {
			game.Run("call LevelSelectScreen.OpenPowerUpsStore", "wait 1", "call HintMedium.InitiatePurchase");
			// With no coins the pack's button is not interactable, so the tap is refused and
			// nothing is granted.
			Assert.Contains("refused: HintMedium.InitiatePurchase has its button hidden or not interactable", game.Log.ToString());
			Assert.Equal(0, PowerUps.HintCount);
			Assert.DoesNotContain("PurchaseSuccessModal", game.Show());
			Assert.Contains("titleText: 1 Hint\n", game.Show());

			game.Run("call StoreModal.ReturnToPreviousScreen", "wait 1");
			GameManager.Instance.AddCoins(200);
			game.Run("call LevelSelectScreen.OpenPowerUpsStore", "wait 1", "call HintMedium.InitiatePurchase", "wait 1");
			Assert.Equal(5, PowerUps.HintCount);
			// 200 − 135 = 65 coins paid for the five hints.
			Assert.Equal("135", Shown(game, "coinText"));
			Assert.Equal("You received 5 Hints!", Shown(game, "subtitleText"));

			game.Run("call PurchaseSuccessModal.Hide", "call StoreModal.OpenOther", "wait 1", "call BowTie.InitiatePurchase");
			// 135 coins are not enough for the Bow Tie, so it stays locked.
			Assert.DoesNotContain(CharacterManager.Instance.UnlockedCostumeItems, c => c.CostumeName == "Bow Tie");
			game.Run("call StoreModal.ReturnToPreviousScreen", "wait 1");
			GameManager.Instance.AddCoins(100);
			// The Other tab is reached here from the coin store; the earlier attempt reached it
			// from the power-up store.
			game.Run("call LevelSelectScreen.OpenCoinStore", "call StoreModal.OpenOther", "wait 1", "call BowTie.InitiatePurchase", "wait 2");
			game.Restart();
			Assert.Equal(5, PowerUps.HintCount);
			// 135 + 100 = 235, less the Bow Tie, leaves 85, so the costume cost 150; the restart
			// shows that coins, hints and costume were saved.
			Assert.Equal(85, Coins);
			Assert.Contains(CharacterManager.Instance.UnlockedCostumeItems, c => c.CostumeName == "Bow Tie");
		}
	}

	[Fact]
	public void MoneyPurchasesAreRefusedByTheBilling() {
		using (var game = OpenMap()) {
			game.Run("call LevelSelectScreen.OpenCoinStore", "wait 1");
			// No purchase is marked to complete, so the billing refuses each one. The canvas being
			// interactable afterwards shows that the store is not left blocked.
			foreach (string item in new[] { "Coins250", "StarterBundle", "NoAds", "SkipLevel" }) {
				// NoAds and SkipLevel are on the Other tab.
				if (item == "NoAds") { game.Run("call StoreModal.OpenOther", "wait 1"); }
				game.Run("call " + item + ".InitiatePurchase", "wait 1");
				Assert.True(UIManager.Instance.StoreModal.ModalCanvas.interactable, item);
			}
			Assert.Equal(new[] { 0, 0 }, new[] { Coins, PowerUps.HintCount });
			Assert.False(AdsRemoved);
			// The refused SkipLevel left the highest unlocked level at 1.
			Assert.Equal(1, LevelManager.Instance.HighestUnlockedLevel.LevelNumber);
			Assert.DoesNotContain("PurchaseSuccessModal", game.Show());
			// A guest goes from the coin packs to the login screen.
			game.Run("call StoreModal.OpenCoins", "wait 1", "call FreeCoinsList.GoToLogin", "wait 2");
			Assert.Contains("screen LoginScreen", game.Show());
		}
	}

	[Fact]
	public void PaidCoinPacksAndBundlesGiveTheirContentsAndOfferToRemoveAdsWhileAdsAreOn() {
		using (var game = OpenMap()) {
			game.Run("call LevelSelectScreen.OpenCoinStore", "wait 1");
			// Every paid purchase here is preceded by CompleteNextPurchase with its product name;
			// the previous test shows the refusal without it.
			FakeStore.CompleteNextPurchase("Coins1000");
			game.Run("call Coins1000.InitiatePurchase", "wait 1");
			Assert.Equal(1000, Coins);
			Assert.Equal("You received 1,000 Coins!", Shown(game, "subtitleText"));

			FakeStore.CompleteNextPurchase("StarterBundle");
			game.Run("call PurchaseSuccessModal.Hide", "call StarterBundle.InitiatePurchase", "wait 1");
			// 1000 + 500: the bundle added 500 coins and three of each power-up.
			Assert.Equal(1500, Coins);
			Assert.Equal(new[] { 3, 3, 3 }, new[] { PowerUps.HintCount, PowerUps.ShuffleCount, PowerUps.SwapCount });
			// The extra Remove Ads line appears because ads were still on.
			Assert.Equal("You received the Starter Bundle!  /  Click below to Remove Ads", Shown(game, "subtitleText"));
			game.Run("call PurchaseSuccessModal.Hide", "wait 1");
			// Once the notice is closed, ads are reported removed.
			Assert.True(AdsRemoved);

			FakeStore.CompleteNextPurchase("Coins3000");
			game.Run("call Coins3000.InitiatePurchase", "wait 1");
			// 1500 + 3000 = 4500.
			Assert.Equal(4500, Coins);
			Assert.Equal("You received 3,000 Coins!", Shown(game, "subtitleText"));
		}
	}

	[Fact]
	public void PaidNoAdsAndSkipLevelAreGrantedAndSaved() {
		using (var game = OpenMap()) {
			game.Run("call LevelSelectScreen.OpenCoinStore", "wait 1", "call StoreModal.OpenOther", "wait 1");
			FakeStore.CompleteNextPurchase("NoAds");
			game.Run("call NoAds.InitiatePurchase", "wait 1");
			Assert.True(AdsRemoved);
			game.Run("call PurchaseSuccessModal.Hide", "call LevelSelectScreen.OpenCoinStore", "wait 1", "call StoreModal.OpenOther", "wait 1");
			// Reopening the tab shows NoAds as already purchased.
			Assert.Contains("buttonText: Purchased", game.Show());

			FakeStore.CompleteNextPurchase("SkipLevel");
			game.Run("call SkipLevel.InitiatePurchase", "wait 1", "call PurchaseSuccessModal.Hide", "wait 3");
			// The skip unlocked level 2 and left level 3 locked.
			Assert.Contains("topic Animals: 1 2 3-locked", game.Show());
			// In a level, a bundle bought with ads already removed closes its notice and the level goes on.
			LevelManager.Instance.StartLevel(2); game.Run("wait 3", "call PowerUpHelper.Hint", "wait 1", "call StoreModal.OpenCoins", "wait 1");
			FakeStore.CompleteNextPurchase("StarterBundle");
			game.Run("call StarterBundle.InitiatePurchase", "wait 1", "call PurchaseSuccessModal.Hide", "wait 3");
			Assert.Contains("screen InGameScreen", game.Show());
			game.Restart();
			Assert.True(AdsRemoved);
			// The restart shows that both the ad removal and the skipped level were saved.
			Assert.Equal(2, LevelManager.Instance.HighestUnlockedLevel.LevelNumber);
		}
	}

	// ---- Rewards ----

	// Quits, moves the last daily reward back by some days and starts the game again: a later visit.
	static void ComeBackAfter(GameRun game, int days) {
		// The save file is edited after the quit and before the restart, so the next start reads
		// the edited value.
		Engine.Quit();
		Engine.Reset();
		string file = System.IO.Path.Combine(game.DataDir, "save.json");
		var save = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
		// Sets the first save object holding an LDRT key to local midnight minus the given number
		// of days, written with DateTime's default string format.
		save.Properties().Select(p => p.Value).OfType<Newtonsoft.Json.Linq.JObject>().First(o => o["LDRT"] != null)["LDRT"] = System.DateTime.Now.Date.AddDays(-days).ToString();
		System.IO.File.WriteAllText(file, save.ToString());
		game.Restart();
		// The map is loaded so that any reward due on this visit can show.
		UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 5");
	}

	[Fact]
	public void TheDailyRewardFollowsTheStreakAcrossDaysAndStartsAgainAfterAGap() {
		using (var game = OpenMap()) {
			// Coming back a day later gives the first day's 20 coins.
			ComeBackAfter(game, 1);
			Assert.Contains("screen DailyRewardScreen", game.Show());
			Assert.Equal("You earned your daily reward! / 20 <sprite name=\"Icon - Coin\">", Shown(game, "subtitleText"));
			Assert.Equal(20, Coins);
			game.Run("call PurchaseSuccessModal.Hide", "wait 3");
			// A second visit on the same day gives nothing and stays on the map.
			ComeBackAfter(game, 0);
			Assert.Contains("screen LevelSelectScreen", game.Show());
			ComeBackAfter(game, 1);
			// The next day continues the streak, and its reward is two hints.
			Assert.Equal(2, PowerUps.HintCount);
			ComeBackAfter(game, 3);
			// After a three-day gap the streak starts again, so the first reward is paid again: 20
			// + 20 = 40 coins.
			Assert.Equal(40, Coins);
		}
	}

	[Fact]
	public void TheFreeCoinsVideoGivesTenCoinsThenWaitsHalfAnHour() {
		using (var game = OpenMap()) {
			game.Run("call LevelSelectScreen.PlayVideoForVC", "wait 1");
			Assert.Equal(10, Coins);
			Assert.Equal("You received 10 coins!", Shown(game, "subtitleText"));
			game.Run("call PurchaseSuccessModal.Hide", "wait 1");
			// About one second after the reward, the 30-minute wait reads 29:59 and the button is
			// locked.
			Assert.Equal("29:59", Shown(game, "timerText"));
			Assert.False(UIManager.Instance.LevelSelectScreen.V4VCLoadingButton.interactable);
			game.Run("call LevelSelectScreen.PlayVideoForVC", "wait 1");
			// The second call during the wait adds nothing.
			Assert.Equal(10, Coins);
			// Kept when the player quits, before any other save.
			game.Restart();
			Assert.Equal(10, Coins);
			UIManager.Instance.LevelSelectScreen.LoadScreen(); game.Run("wait 3");

			// Moving the next video time to now makes the button free again within a second.
			RewardsManager.Instance.NextRewardedVideoTime = System.DateTime.Now;
			game.Run("wait 1");
			Assert.Equal("Free Coins!", Shown(game, "timerText"));
			Assert.True(UIManager.Instance.LevelSelectScreen.V4VCLoadingButton.interactable);
		}
	}

	// Takes the level to its last move and spells a short word there, so the out-of-moves modal opens.
	static void RunOutOfMoves(GameRun game) {
		// The move count is brought down before TIP is written on row 0, so spelling it uses the
		// last move.
		GameManager.Instance.Game.Referee.ReduceRemainingUI(9);
		Letters("tip");
		Assert.True(game.Spell("tip"));
		game.Run("wait 3");
		Assert.Contains("modal OutOfMovesModal", game.Show());
	}

	[Fact]
	public void AFailedLevelMayOfferABundleThatOnlyAPaidPurchaseGives() {
		using (var game = StartLevel(2)) {
			RunOutOfMoves(game);
			// This seed's first draw falls in the share where no offer shows, from the first failure on.
			UnityEngine.Random.InitState(2);
			game.Run("call OutOfMovesModal.ExitGame", "wait 5");
			game.AwaitWordCounts();
			Assert.Contains("levelStatusText: FAILED", game.Show());
			// The offer shows on half of the failures.
			// Drawn again until an offer has been shown twice: the replaced one no longer hears the store.
			var offer = Object.FindObjectOfType<PointOfSaleWidget>(true);
			Assert.False(offer.gameObject.activeInHierarchy);
			// Loads again, up to 60 times, 0.1 seconds apart, and stops once the offer has been
			// active twice.
			for (int i = 0, shown = 0; i < 60 && shown < 2; i++) {
				offer.Load();
				game.Run("wait 0.1");
				if (offer.gameObject.activeInHierarchy) { shown++; }
			}
			Assert.Contains("titleText: Level Helper Pack", game.Show());

			game.Run("call BundleStoreItem.InitiatePurchase", "wait 1");
			// Without a completing purchase, the offer's purchase gives nothing.
			Assert.Equal(0, Coins);
			FakeStore.CompleteNextPurchase("OfferBundle");
			game.Run("call BundleStoreItem.InitiatePurchase", "wait 1");
			// The completed bundle gives 200 coins and two hints.
			Assert.Equal(new[] { 200, 2 }, new[] { Coins, PowerUps.HintCount });
			Assert.Equal("You received Level Helper Pack!", Shown(game, "subtitleText"));
			// The offer's link opens the store on the coin packs.
			game.Run("call PurchaseSuccessModal.Hide", "call PointOfSaleWidget.LinkToCoinStore", "wait 1");
			Assert.NotNull(UIManager.Instance.StoreModal.GetComponentInChildren<CoinStoreItem>());
		}
	}
}
