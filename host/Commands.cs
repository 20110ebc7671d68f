// The typed lines that stand for the touch screen (README lists them). The host reads them from standard input; tests call Run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MivoNor.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands {
	public static TextWriter Output = Console.Out;

	// Runs one line; false for quit. A line that cannot be run says why, and the game goes on.
	public static bool Run(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return true; }
		try {
			switch (words[0]) {
				case "quit": return false;
				case "show": Show(); break;
				case "grid": Grid(); break;
				case "wait": Engine.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "call": Call(words[1], words.Skip(2).ToArray()); break;
				case "press": Press(words[1]); break;
				case "drag": Drag(words.Skip(1).ToArray()); break;
				default: Output.WriteLine("unknown command: " + words[0]); break;
			}
		} catch (Exception e) {
			Output.WriteLine("bad line: " + line + " (" + e.Message + ")");
		}
		return true;
	}

	// The open screen and modals, each with its texts, and the grid while a level is on (also under a tutorial box).
	public static void Show() {
		ScreenManager screens = UIManager.Instance.ScreenManager;
		var open = new List<MonoBehaviour> { screens.CurrentScreen };
		open.AddRange(UnityEngine.Object.FindObjectsOfType<UIModal>());
		open.AddRange(UnityEngine.Object.FindObjectsOfType<TutorialModal>());
		foreach (MonoBehaviour screen in open.Where(s => s != null)) {
			Output.WriteLine((screen is UIModal ? "modal " : screen is TutorialModal ? "tutorial " : "screen ") + screen.GetType().Name);
			if (screen is LevelSelectScreen) {
				// The map: each topic's levels, a locked one marked as such, and +N for the friends' pictures on a level's button.
				var buttons = screen.GetComponentsInChildren<LevelButton>();
				string Friends(Level level) {
					int friends = buttons.Where(b => b.LevelID == level.LevelNumber).Sum(b => b.GetComponentsInChildren<FriendProgressItem>().Length);
					return friends > 0 ? "+" + friends : "";
				}
				foreach (var topic in LevelManager.Instance.Levels.GroupBy(l => l.Topic.TopicName)) {
					Output.WriteLine("  topic " + topic.Key + ": " + string.Join(" ", topic.Select(l => l.LevelNumber + (l.IsLocked ? "-locked" : "") + Friends(l))));
				}
			}
			foreach (TMP_Text text in screen.GetComponentsInChildren<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && !(screen is LevelSelectScreen && t.name == "levelNumberText"))) {
				Output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
			}
		}
		if (screens.CurrentScreen is InGameScreen) { Grid(); }
	}

	// The tiles' letters by row (a drag names a tile as column,row), then the special tiles and the Hangman tray.
	public static void Grid() {
		var tiles = Tiles();
		if (tiles.Count == 0) { Output.WriteLine("no grid"); return; }
		for (int row = 0; row <= tiles.Max(t => t.Row); row++) {
			Output.WriteLine("  " + string.Join(" ", Enumerable.Range(0, tiles.Max(t => t.Column) + 1)
				.Select(column => tiles.FirstOrDefault(t => t.Column == column && t.Row == row)?.LetterChar ?? '.')));
		}
		// The special tiles by their places, and in Hangman the tray's letters with their state.
		var special = tiles.Where(t => t.SpecialEffect != null).Select(t => (kind: t.SpecialEffect.Type.ToString(), t))
			.Concat(tiles.Where(t => t.GetComponent<Animator>().GetBool("BoolIsBuddyEgg")).Select(t => (kind: "BuddyEgg", t)));
		foreach (var kind in special.GroupBy(s => s.kind)) {
			Output.WriteLine("  " + kind.Key + ": " + string.Join(" ", kind.Select(s => s.t.Column + "," + s.t.Row)));
		}
		var tray = UnityEngine.Object.FindObjectsOfType<TopicWordLetter>();
		if (tray.Length > 0) { Output.WriteLine("  tray: " + string.Join(" ", tray.Select(l => l.LetterChar + ":" + l.State))); }
	}

	// The Button that calls a handler, where it is not on the handler's own object: the scene's wiring of a component's button fields
	// (a Button, or a LoadingButton's or PowerUpButton's, a CustomSlider, or a GameObject that is tapped while shown). A handler whose
	// argument picks the button is named with it.
	static readonly Dictionary<string, string> buttonFields = new Dictionary<string, string> {
		["LevelButton.InitLevelDetails"] = "levelButton",
		["LevelSelectScreen.PlayVideoForVC"] = "V4VCButton",
		["InGameScreen.ShowExitGameModal"] = "exitButton",
		["InGameScreen.UseCharacterPower"] = "characterPowerButton",
		["LevelOverModal.NextLevel"] = "nextLevelButton",
		["LevelOverModal.RetryLevel"] = "retryLevelButton",
		["OutOfMovesModal.WatchVideoForReward"] = "watchVideoButton",
		["OutOfMovesModal.BuyRewardWithCoins"] = "payCoinsButton",
		["StoreItem.InitiatePurchase"] = "purchaseButton",
		["StoreModal.RestorePurchases"] = "restorePurchaseButton",
		["AchievementListItem.CollectReward"] = "collectButton",
		["AchievementListItem.CollectCostume"] = "collectButton",
		["WordOfTheDayModal.FooterButtonPressed"] = "button",
		["ResetProgressModal.ResetProgress"] = "resetButton",
		["WardrobeModal.ToggleDescription"] = "expandButton",
		["InfiniteLevelButton.PlayLevel"] = "infiniteLevelButton",
		["FreeCoinsList.GoToLogin"] = "connectFacebookButton",
		["InGameScreen.ShowTopicWordsModal"] = "topicWordsButton",
		["InGameScreen.OpenDefinitionModal"] = "dictionaryButton",
		["QuickDefineModal.GoToDictionaryWebsite"] = "dictionaryButton",
		["QuickDefineModal.ShareDefinition"] = "shareButton",
		["PowerUpHelper.Hint"] = "hintButton",
		["PowerUpHelper.Shuffle"] = "shuffleButton",
		["PowerUpHelper.ShowSwapOptions"] = "swapButton",
		["WardrobeModal.ChangeCharacter True"] = "forwardArrow",
		["WardrobeModal.ChangeCharacter False"] = "backwardArrow",
		["LoginScreen.LoginWithFB"] = "content",
		["LoginScreen.GoToLevelSelect"] = "content",
		["LevelSelectScreen.OpenGameCompleteModal"] = "GameCompleteEgg",
		["SettingsModal.ToggleSfx"] = "sfxSlider",
		["SettingsModal.ToggleMusic"] = "musicSlider",
		["SettingsModal.ToggleHapticFeedback"] = "hapticSlider",
		["SettingsModal.ToggleBatterySaver"] = "batterySaveSlider",
	};

	// Calls a public method of a shown component, found by its type or object name (_ for a space), only as a tap on its button
	// could: on the UI, with that button shown and interactable. Of the managers, only a property's getter is read.
	public static void Call(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		string name = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		int nth = Nth(ref name);
		MonoBehaviour component = Picked(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true)
			.Where(c => c.GetType().Name == name || Named(c, name)), nth)
			.OrderByDescending(c => c.GetType().Name == name).ThenByDescending(c => c.gameObject.activeInHierarchy)
			.ThenByDescending(c => c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Any(m => m.Name == methodName || m.Name == "get_" + methodName))
			.FirstOrDefault();
		if (component == null) { Output.WriteLine("no object " + target.Substring(0, dot)); return; }
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.FirstOrDefault(m => (m.Name == methodName || m.Name == "get_" + methodName) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length
				// A typed argument is a number, a word or a name of an enum value: an overload taking an object is passed over.
				&& m.GetParameters().Take(args.Length).All(p => p.ParameterType.IsPrimitive || p.ParameterType.IsEnum || p.ParameterType == typeof(string)));
		if (method == null) { Output.WriteLine("no method " + target); return; }
		object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		string refusal = Refusal(component, method, values);
		if (refusal != null) { Output.WriteLine("refused: " + target + " " + refusal); return; }
		Invoke(() => {
			object result = method.Invoke(component, values);
			if (method.ReturnType != typeof(void)) { Output.WriteLine(result); }
		});
	}

	// Why a tap could not call this, or null.
	static string Refusal(MonoBehaviour component, MethodInfo method, object[] values) {
		bool getter = method.IsSpecialName && method.Name.StartsWith("get_");
		if (!method.IsPublic) { return "is not public"; }
		if (!component.gameObject.activeInHierarchy) { return "is not shown"; }
		// The UI: what sits under the UI root, and the tutorial boxes that the tutorial manager spawns.
		if (!getter && !(component is TutorialModal) && !component.transform.IsChildOf(UIManager.Instance.transform)) { return "is not on the UI (of a manager, only a property is read)"; }
		if (method.Name == "FinalizePurchase") { return "comes only after a payment or a coin check"; }
		// A property is read, not tapped.
		if (getter) { return null; }
		var buttons = new List<object> { component.GetComponent<Button>() };
		for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
			foreach (string handler in new[] { type.Name + "." + method.Name, type.Name + "." + method.Name + " " + string.Join(" ", values) }) {
				if (buttonFields.TryGetValue(handler, out string field)) {
					buttons.Add(type.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component));
				}
			}
		}
		return buttons.Any(b => !Tappable(b)) ? "has its button hidden or not interactable" : null;
	}

	// A typed name: the object's name, with _ for each space.
	static bool Named(UnityEngine.Object o, string name) => o.name == name || o.name == name.Replace('_', ' ');

	// Whether a button of the table is shown and interactable; none (null) leaves the tap to the other rules.
	static bool Tappable(object button) {
		switch (button) {
			case LoadingButton loading: return Tappable(loading.Button);
			case PowerUpButton powerUp: return Tappable(powerUp.Button);
			case Button tap: return tap.gameObject.activeInHierarchy && tap.IsInteractable();
			case CustomSlider slider: return slider.gameObject.activeInHierarchy && slider.interactable;
			case GameObject shown: return shown.activeInHierarchy;
			default: return true;
		}
	}

	// A typed name may end in #N, for the Nth shown object of that name or type (from 1); 0 without.
	static int Nth(ref string name) {
		int hash = name.LastIndexOf('#');
		if (hash < 0) { return 0; }
		int nth = int.Parse(name.Substring(hash + 1), CultureInfo.InvariantCulture);
		name = name.Substring(0, hash);
		return nth;
	}

	// The components found on the Nth shown object among them, or all of them for 0.
	static IEnumerable<T> Picked<T>(IEnumerable<T> found, int nth) where T : Component {
		if (nth == 0) { return found; }
		GameObject picked = found.Where(c => c.gameObject.activeInHierarchy).Select(c => c.gameObject).Distinct().ElementAtOrDefault(nth - 1);
		return found.Where(c => c.gameObject == picked);
	}

	// Taps the Button on the named object (_ for a space, #N for the Nth shown): its onClick, when it is shown and interactable.
	public static void Press(string name) {
		string typed = name;
		int nth = Nth(ref name);
		Button button = Picked(UnityEngine.Object.FindObjectsOfType<Button>(true).Where(b => Named(b, name)), nth)
			.OrderByDescending(b => b.gameObject.activeInHierarchy).FirstOrDefault();
		if (button == null) { Output.WriteLine("no button " + typed); return; }
		if (!Tappable(button)) { Output.WriteLine("refused: " + name + " is hidden or not interactable"); return; }
		Invoke(button.onClick.Invoke);
	}

	// Runs a tap's handler, then a frame.
	static void Invoke(Action tap) {
		try {
			tap();
		} catch (Exception e) {
			// A button's handler that throws is kept and logged, as the engine does with its messages, and the game goes on.
			Engine.Report(e is TargetInvocationException ? e.InnerException : e);
		}
		Engine.Step();
	}

	static object Parse(string text, Type type) {
		if (type.IsEnum) { return Enum.Parse(type, text); }
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// Drags a finger over tiles named column,row: down on the first, over each next one, up on the last.
	public static void Drag(string[] cells) {
		var tiles = Tiles();
		Vector2 At(string cell) {
			int[] place = cell.Split(',').Select(int.Parse).ToArray();
			Tile tile = tiles.First(t => t.Column == place[0] && t.Row == place[1]);
			return Camera.main.WorldToScreenPoint(tile.transform.position);
		}
		Input.TouchDown(At(cells[0]));
		Engine.Step(2);
		foreach (string cell in cells.Skip(1)) {
			Input.TouchMove(At(cell));
			Engine.Step(2);
		}
		Input.TouchUp();
		Engine.Step();
	}

	// The grid's tiles.
	public static List<Tile> Tiles() => UnityEngine.Object.FindObjectsOfType<Tile>().Where(t => t.gameObject.activeInHierarchy).ToList();
}
