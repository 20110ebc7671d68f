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

public static class Commands {
	public static TextWriter Output = Console.Out;

	// Runs one line; false for quit.
	public static bool Run(string line) {
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) { return true; }
		switch (words[0]) {
			case "quit": return false;
			case "show": Show(); break;
			case "grid": Grid(); break;
			case "wait": Engine.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
			case "call": Call(words[1], words.Skip(2).ToArray()); break;
			case "drag": Drag(words.Skip(1).ToArray()); break;
			default: Output.WriteLine("unknown command: " + words[0]); break;
		}
		return true;
	}

	// The open screen and modals, each with its texts, and the grid while a level is on.
	public static void Show() {
		ScreenManager screens = UIManager.Instance.ScreenManager;
		var open = new List<MonoBehaviour> { screens.CurrentScreen };
		open.AddRange(UnityEngine.Object.FindObjectsOfType<UIModal>());
		open.AddRange(UnityEngine.Object.FindObjectsOfType<TutorialModal>());
		foreach (MonoBehaviour screen in open.Where(s => s != null)) {
			Output.WriteLine((screen is UIModal ? "modal " : screen is TutorialModal ? "tutorial " : "screen ") + screen.GetType().Name);
			if (screen is LevelSelectScreen) {
				// The map: each topic's levels, a locked one marked as such.
				foreach (var topic in LevelManager.Instance.Levels.GroupBy(l => l.Topic.TopicName)) {
					Output.WriteLine("  topic " + topic.Key + ": " + string.Join(" ", topic.Select(l => l.LevelNumber + (l.IsLocked ? "-locked" : ""))));
				}
			}
			foreach (TMP_Text text in screen.GetComponentsInChildren<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text) && !(screen is LevelSelectScreen && t.name == "levelNumberText"))) {
				Output.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
			}
		}
		if (GameManager.Instance.IsInGame) { Grid(); }
	}

	// The tiles' letters by row; a drag names a tile as column,row.
	public static void Grid() {
		var tiles = Tiles();
		if (tiles.Count == 0) { Output.WriteLine("no grid"); return; }
		for (int row = 0; row <= tiles.Max(t => t.Row); row++) {
			Output.WriteLine("  " + string.Join(" ", Enumerable.Range(0, tiles.Max(t => t.Column) + 1)
				.Select(column => tiles.FirstOrDefault(t => t.Column == column && t.Row == row)?.LetterChar ?? '.')));
		}
	}

	// Calls a method of a component, found by its type or object name, as a scene button does.
	public static void Call(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		string name = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		MonoBehaviour component = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>(true)
			.Where(c => c.GetType().Name == name || c.name == name)
			.OrderByDescending(c => c.GetType().Name == name).ThenByDescending(c => c.gameObject.activeInHierarchy).FirstOrDefault();
		if (component == null) { Output.WriteLine("no object " + name); return; }
		MethodInfo method = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length
				// A typed argument is a number, a word or a name of an enum value: an overload taking an object is passed over.
				&& m.GetParameters().Take(args.Length).All(p => p.ParameterType.IsPrimitive || p.ParameterType.IsEnum || p.ParameterType == typeof(string)));
		if (method == null) { Output.WriteLine("no method " + target); return; }
		object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		try {
			object result = method.Invoke(component, values);
			if (method.ReturnType != typeof(void)) { Output.WriteLine(result); }
		} catch (TargetInvocationException e) {
			// A button's handler that throws is kept and logged, as the engine does with its messages, and the game goes on.
			lock (Engine.Exceptions) { Engine.Exceptions.Add(e.InnerException); }
			Debug.LogException(e.InnerException);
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
