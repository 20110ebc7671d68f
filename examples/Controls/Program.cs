// An example of the MivoNor controls and localized labels (src/MivoNor/UI/Utils, src/MivoNor/Localization), a library made for
// other programs: the game's own scene uses none of them. It starts the engine stand-in with a LocalizationManager, builds one
// canvas holding each control as a caller lays it out (with the inspector values in Settings/), drives each through its public
// members, steps frames where a control works over time, and prints what each shows. The tests run the same parts.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MivoNor.Localization;
using MivoNor.UI.Utils;
using UnityEngine;
using UnityEngine.UI;

ControlsExample.Build();
ControlsExample.RunTextLocalizer();
ControlsExample.RunLaddaButton();
ControlsExample.RunTimeField();
ControlsExample.RunRadioToggle();
ControlsExample.RunPanelFlow();
ControlsExample.RunCanvasGroupFader();
ControlsExample.RunCanvasAspectScaler();
ControlsExample.RunStretchyInputField();

public static class ControlsExample {
	public static TextWriter Output = Console.Out;

	static Text label;
	static LaddaButton ladda;
	static TimeField hour, minute, amPm;
	static RadioToggle[] radios;
	static PanelFlow flow;
	static CanvasGroupFader fader;
	static CanvasAspectScaler scaler;
	static StretchyInputField stretchy;

	// The engine stand-in with a camera, a LocalizationManager and one canvas holding each control, then a frame that starts them.
	public static void Build() {
		Engine.Reset();
		Engine.LoadScene(() => {
			new GameObject("Main Camera", typeof(Camera));
			new GameObject("LocalizationManager", typeof(LocalizationManager));
			RectTransform canvas = new GameObject("Canvas").AddComponent<RectTransform>();
			canvas.sizeDelta = new Vector2(1080, 1920);
			canvas.gameObject.AddComponent<Canvas>();
			scaler = canvas.gameObject.AddComponent<CanvasAspectScaler>();

			label = Child(canvas, "Label", typeof(TextLocalizer)).GetComponent<Text>();
			ladda = Child(canvas, "LaddaButton", typeof(Button), typeof(LaddaButton)).GetComponent<LaddaButton>();
			hour = Child(canvas, "Hour", typeof(TimeField)).GetComponent<TimeField>();
			hour.type = TimeField.Type.Hour;
			minute = Child(canvas, "Minute", typeof(TimeField)).GetComponent<TimeField>();
			minute.type = TimeField.Type.Minute;
			amPm = Child(canvas, "AmPm", typeof(TimeField)).GetComponent<TimeField>();
			amPm.type = TimeField.Type.AmPm;
			GameObject radioGroup = Child(canvas, "RadioGroup");
			radios = Enumerable.Range(1, 3).Select(i => Child(radioGroup.transform, "Radio" + i, typeof(RadioToggle)).GetComponent<RadioToggle>()).ToArray();
			flow = Child(canvas, "PanelFlow", typeof(PanelFlow)).GetComponent<PanelFlow>();
			fader = Child(canvas, "Fader", typeof(CanvasGroupFader)).GetComponent<CanvasGroupFader>();
			stretchy = Child(canvas, "StretchyInputField", typeof(StretchyInputField)).GetComponent<StretchyInputField>();
		});
		Engine.Step();
	}

	static GameObject Child(Transform parent, string name, params Type[] components) {
		var child = new GameObject(name);
		child.transform.SetParent(parent, false);
		foreach (Type type in components) { child.AddComponent(type); }
		return child;
	}

	static void Print(string control, string shown) => Output.WriteLine(control + ": " + shown);

	static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

	// A label keyed MobileAct_0009 in English, French and Japanese, then, in English again, a key that Dict.txt lacks.
	public static void RunTextLocalizer() {
		LocalizationManager.Instance.ChangeLanguageTo(LocalizationManager.Language.en);
		TextLocalizer localizer = label.GetComponent<TextLocalizer>();
		localizer.SetText("MobileAct_0009");
		Print("TextLocalizer", "MobileAct_0009 in en: " + label.text);
		foreach (var language in new[] { LocalizationManager.Language.fr, LocalizationManager.Language.jp }) {
			LocalizationManager.Instance.ChangeLanguageTo(language);
			Print("TextLocalizer", "in " + language + ": " + label.text);
		}
		LocalizationManager.Instance.ChangeLanguageTo(LocalizationManager.Language.en);
		localizer.SetText("MobileAct_9999");
		Print("TextLocalizer", "MobileAct_9999, which Dict.txt lacks: \"" + label.text + "\"");
	}

	// A click starts loading, SetLoading fills the bar, a full amount ends loading.
	public static void RunLaddaButton() {
		int started = 0, ended = 0;
		ladda.onStarted.AddListener(button => started++);
		ladda.onEnded.AddListener(button => ended++);
		Image fill = ladda.transform.Find("Fill").GetComponent<Image>();
		ladda.interactable = true;
		void Shown(string step) => Print("LaddaButton", step + ": \"" + ladda.text + "\", interactable " + ladda.Button.interactable
			+ ", fill " + (fill.enabled ? Number(fill.fillAmount) : "hidden") + ", onStarted " + started + ", onEnded " + ended);
		ladda.Button.onClick.Invoke();
		Engine.Step();
		Shown("clicked");
		ladda.SetLoading(0.4f);
		Engine.Step();
		Shown("SetLoading(0.4)");
		ladda.SetLoading(1);
		Engine.Step();
		Shown("SetLoading(1)");
	}

	// Hour and Minute wrap when stepped, typed text is checked when the edit ends, and AmPm shows the language's AM and PM.
	public static void RunTimeField() {
		foreach (var (field, from) in new[] { (hour, 12), (minute, 59) }) {
			field.SetValue(from);
			string steps = field.text;
			field.Increment();
			steps += ", Increment " + field.text;
			field.Decrement();
			steps += ", Decrement " + field.text;
			Print("TimeField", field.type + " " + steps);
		}
		foreach (string typed in new[] { "7", "75", "-5", "ten" }) {
			minute.text = typed;
			minute.DeactivateInputField();
			Print("TimeField", "Minute typed \"" + typed + "\", edit ended: " + minute.text);
		}
		string shown = amPm.text;
		amPm.Increment();
		Print("TimeField", "AmPm " + shown + ", Increment " + amPm.text);
	}

	// Three under one parent: one is on from the start, turning another on turns the rest off, the one on cannot be turned off.
	public static void RunRadioToggle() {
		string States() => string.Join(" ", radios.Select(r => r.name + (r.isOn ? " on" : " off")));
		Print("RadioToggle", "at the start: " + States());
		radios[1].isOn = true;
		Print("RadioToggle", "Radio2 turned on: " + States());
		radios[1].isOn = false;
		Print("RadioToggle", "Radio2 turned off: " + States());
	}

	// Three panels, the first open at the start; each step prints the current panel's index, the shown panels and their alpha.
	public static void RunPanelFlow() {
		int changes = 0;
		flow.OnPanelChanged += () => changes++;
		CanvasGroup[] panels = Enumerable.Range(1, 3).Select(i => flow.transform.Find("Panel" + i).GetComponent<CanvasGroup>()).ToArray();
		void Shown(string step) => Print("PanelFlow", step + ": index " + flow.CurrentPanelIndex + ", shown "
			+ string.Join(" ", panels.Where(p => p.gameObject.activeSelf).Select(p => p.name + " (alpha " + Number(p.alpha) + ")")) + ", OnPanelChanged " + changes);
		Shown("at the start");
		flow.GoToNextPanel();
		flow.GoToNextPanel();
		Shown("GoToNextPanel twice");
		flow.GoToNextPanel();
		Shown("GoToNextPanel at the last");
		flow.GoToPreviousPanel();
		Shown("GoToPreviousPanel");
		flow.GoToPanel(panels[2]);
		Shown("GoToPanel(Panel3)");
		flow.GoBackToPanel(panels[0]);
		Shown("GoBackToPanel(Panel1)");
		flow.GoToPreviousPanel();
		Shown("GoToPreviousPanel with no history");
	}

	// FadeOut and FadeIn over their frames: the alpha halfway and at the end, interactable and the events.
	public static void RunCanvasGroupFader() {
		int fadedOut = 0, fadedIn = 0;
		fader.OnFadeOut += () => fadedOut++;
		fader.OnFadeIn += () => fadedIn++;
		CanvasGroup group = fader.GetComponent<CanvasGroup>();
		void Shown(string step) => Print("CanvasGroupFader", step + ": alpha " + Number(group.alpha) + ", interactable " + group.interactable
			+ ", OnFadeOut " + fadedOut + ", OnFadeIn " + fadedIn);
		foreach (Action fade in new Action[] { fader.FadeOut, fader.FadeIn }) {
			fade();
			Engine.RunSeconds(fader.fadeDuration / 2);
			Shown(fade.Method.Name + " halfway");
			Engine.RunSeconds(fader.fadeDuration);
			Shown(fade.Method.Name + " done");
		}
	}

	// The canvas, laid out at 1080 x 1920, on a camera of aspect 0.75 keeps its height and widens.
	public static void RunCanvasAspectScaler() {
		RectTransform rect = scaler.GetComponent<RectTransform>();
		string before = Number(rect.rect.width) + " x " + Number(rect.rect.height);
		Camera.main.aspect = 0.75f;
		scaler.ScaleRect();
		Print("CanvasAspectScaler", before + " on a camera of aspect 0.75: " + Number(rect.rect.width) + " x " + Number(rect.rect.height));
	}

	// Typed text stays while frames run.
	public static void RunStretchyInputField() {
		stretchy.text = "A line that grows as it is typed";
		Engine.Step(10);
		Print("StretchyInputField", "after 10 frames: " + stretchy.text);
	}
}
