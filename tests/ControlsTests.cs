/*
 * Runs each scenario of ControlsExample, which writes one line per observed state to a shared
 * writer, and compares that text with the expected lines; two tests then drive a control further
 * themselves. xUnit makes a new instance per test, so the constructor gives every test a fresh
 * data folder through GAME_DATA_DIR, a discarded engine log and a newly built example. Dispose
 * takes the engine's exceptions before Engine.Reset, deletes the folder, and only then fails the
 * test if any exception was raised. An exception inside a control therefore fails a test even when
 * its output matched.
 */
using System;
using System.IO;
using System.Linq;
using MivoNor.Localization;
using MivoNor.UI.Utils;
using UnityEngine;
using Xunit;

// The MivoNor controls and localized labels, each built and driven by the example's own parts (examples/Controls).
public sealed class ControlsTests : IDisposable {
	/// <summary>
	/// A new folder name per instance, so a language or save kept by one test never reaches
	/// another.
	/// </summary>
	readonly string dataDir = Path.Combine(Path.GetTempPath(), "controls-test-" + Guid.NewGuid().ToString("N"));
	readonly StringWriter shown = new StringWriter();

	public ControlsTests() {
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Engine.LogOutput = new StringWriter();
		ControlsExample.Output = shown;
		ControlsExample.Build();
	}

	public void Dispose() {
		// The assertion comes last because a failing Assert throws, and if it came earlier it
		// would leave the engine unreset and the folder behind.
		string exceptions = string.Join("\n", Engine.Exceptions);
		Engine.Reset();
		Directory.Delete(dataDir, true);
		Assert.True(exceptions.Length == 0, exceptions);
	}

	/// <summary>
	/// Lines("a", "b") returns "a" + newline + "b" + newline, using the platform newline, to match
	/// a writer that ends each line it writes.
	/// </summary>
	string Lines(params string[] lines) => string.Join(Environment.NewLine, lines) + Environment.NewLine;

	[Fact]
	public void TextLocalizerFollowsTheLanguageAndTheLanguageIsKeptForTheNextStart() {
		ControlsExample.RunTextLocalizer();
		Assert.Equal(Lines("TextLocalizer: MobileAct_0009 in en: Done", "TextLocalizer: in fr: Terminé", "TextLocalizer: in jp: 完了",
			"TextLocalizer: MobileAct_9999, which Dict.txt lacks: \"\""), shown.ToString());

		// The second Build stands for the next start: it must come back in jp and read jp texts
		// such as MobileAct_0027.
		LocalizationManager.Instance.ChangeLanguageTo(LocalizationManager.Language.jp);
		ControlsExample.Build();
		Assert.Equal(LocalizationManager.Language.jp, LocalizationManager.Instance.CurrentLanguage);
		Assert.Equal("午後", LocalizationManager.Instance.GetText("MobileAct_0027"));
	}

	[Fact]
	public void LaddaButtonLoadsFromAClickUntilAFullAmount() {
		ControlsExample.RunLaddaButton();
		Assert.Equal(Lines("LaddaButton: clicked: \"Loading...\", interactable False, fill hidden, onStarted 1, onEnded 0",
			"LaddaButton: SetLoading(0.4): \"Loading...\", interactable False, fill 0.4, onStarted 1, onEnded 0",
			"LaddaButton: SetLoading(1): \"Done\", interactable True, fill hidden, onStarted 1, onEnded 1"), shown.ToString());
	}

	[Fact]
	public void TimeFieldWrapsItsStepsAndKeepsTypedTextInItsRange() {
		ControlsExample.RunTimeField();
		Assert.Equal(Lines("TimeField: Hour 12, Increment 00, Decrement 12", "TimeField: Minute 59, Increment 00, Decrement 59",
			"TimeField: Minute typed \"7\", edit ended: 07", "TimeField: Minute typed \"75\", edit ended: 59",
			"TimeField: Minute typed \"-5\", edit ended: 00", "TimeField: Minute typed \"ten\", edit ended: 00",
			"TimeField: AmPm AM, Increment PM"), shown.ToString());
	}

	[Fact]
	public void RadioToggleKeepsExactlyOneOn() {
		ControlsExample.RunRadioToggle();
		Assert.Equal(Lines("RadioToggle: at the start: Radio1 on Radio2 off Radio3 off", "RadioToggle: Radio2 turned on: Radio1 off Radio2 on Radio3 off",
			"RadioToggle: Radio2 turned off: Radio1 off Radio2 on Radio3 off"), shown.ToString());
	}

	[Fact]
	public void PanelFlowGoesForwardBackAndBackToAPanelThroughItsHistory() {
		ControlsExample.RunPanelFlow();
		Assert.Equal(Lines("PanelFlow: at the start: index 0, shown Panel1 (alpha 1), OnPanelChanged 0",
			"PanelFlow: GoToNextPanel twice: index 2, shown Panel3 (alpha 1), OnPanelChanged 2",
			"PanelFlow: GoToNextPanel at the last: index 2, shown Panel3 (alpha 1), OnPanelChanged 2",
			"PanelFlow: GoToPreviousPanel: index 1, shown Panel2 (alpha 1), OnPanelChanged 3",
			"PanelFlow: GoToPanel(Panel3): index 2, shown Panel3 (alpha 1), OnPanelChanged 4",
			"PanelFlow: GoBackToPanel(Panel1): index 0, shown Panel1 (alpha 1), OnPanelChanged 5",
			"PanelFlow: GoToPreviousPanel with no history: index 0, shown Panel1 (alpha 1), OnPanelChanged 5"), shown.ToString());

		// Opened at its second panel, it shows that one alone.
		PanelFlow flow = new GameObject("PanelFlow").AddComponent<PanelFlow>();
		// Set before Engine.Step, so it is in place when the flow first runs.
		// GetComponentsInChildren without true lists only active objects, so Panel1 and Panel3
		// must end up inactive.
		flow.openAtStart = flow.transform.Find("Panel2").GetComponent<CanvasGroup>();
		Engine.Step();
		Assert.Equal(new[] { "Panel2" }, flow.GetComponentsInChildren<CanvasGroup>().Select(p => p.name));
	}

	[Fact]
	public void CanvasGroupFaderFadesOverItsDurationAndTellsTheEnd() {
		ControlsExample.RunCanvasGroupFader();
		Assert.Equal(Lines("CanvasGroupFader: FadeOut halfway: alpha 0.5, interactable False, OnFadeOut 0, OnFadeIn 0",
			"CanvasGroupFader: FadeOut done: alpha 0, interactable False, OnFadeOut 1, OnFadeIn 0",
			"CanvasGroupFader: FadeIn halfway: alpha 0.5, interactable True, OnFadeOut 1, OnFadeIn 0",
			"CanvasGroupFader: FadeIn done: alpha 1, interactable True, OnFadeOut 1, OnFadeIn 1"), shown.ToString());

		// Switched off halfway, a fade ends at its target and tells its end.
		CanvasGroupFader fader = UnityEngine.Object.FindObjectOfType<CanvasGroupFader>();
		// The counter is attached here, after RunCanvasGroupFader's own fades, so it counts only
		// this fade's OnFadeOut; the tuple checks alpha and count in one assertion.
		int fadedOut = 0;
		fader.OnFadeOut += () => fadedOut++;
		fader.FadeOut();
		Engine.RunSeconds(fader.fadeDuration / 2);
		fader.gameObject.SetActive(false);
		Assert.Equal((0f, 1), (fader.GetComponent<CanvasGroup>().alpha, fadedOut));
	}

	[Fact]
	public void CanvasAspectScalerWidensTheCanvasToTheCamerasAspect() {
		ControlsExample.RunCanvasAspectScaler();
		// The height of 1920 is kept and the width follows the aspect: 1920 × 0.75 = 1440.
		Assert.Equal(Lines("CanvasAspectScaler: 1080 x 1920 on a camera of aspect 0.75: 1440 x 1920"), shown.ToString());
	}

	[Fact]
	public void StretchyInputFieldKeepsItsText() {
		ControlsExample.RunStretchyInputField();
		Assert.Equal(Lines("StretchyInputField: after 10 frames: A line that grows as it is typed"), shown.ToString());
	}
}
