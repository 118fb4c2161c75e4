using System.Collections;
using System.Collections.Generic;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;
using Xunit;

public class PlotPointSequenceTests
{
	// The delegate's side of a plot point, as PlotPointDialog plays it, with the player's taps in the test's hands.
	class RecordingPlotPoint : IPlotPointDelegate
	{
		public readonly List<string> calls = new List<string>();
		public bool waiting;
		public PlotPointSequenceData data { get; set; }
		public bool inputIsDelayed => false;
		public bool ignoreTaps { get; set; }
		public bool handlePlayerTap { get; set; }
		public void SetTemplate(GameObject templatePrefab) => calls.Add("template");
		public void SetUpSlot(string slotName, string characterName, GameObject prefab, bool flip) => calls.Add("slot " + slotName);
		public void SetDialogueText(string characterName, string text, Dialogue.OffscreenBubbleType type) => calls.Add(characterName + ": " + text);
		public void ShowCharacterBubble(string characterName, bool show, Dialogue.OffscreenBubbleType type) => calls.Add("bubble " + characterName + " " + show);
		public void SetContinueButtonActive(bool state) => calls.Add("continue " + state);
		public GameObject LookupCharacterRoot(string characterName) => null;
		public GameObject LookupTemplateRoot() => null;
		public IEnumerator TransitionShot(string shot, ShotTransition transition, float time, AnimationCurve customCurve = null) { yield break; }
		public IEnumerator WaitForInput() { waiting = true; while (waiting) yield return null; }
	}

	const string Sequence = @"{ ""_actions"": [
		{ ""$type"": ""SoltaVex.RalleTo.Features.PlotPoints.Actions.DialogueSet"", ""_lines"": [
			{ ""_character"": ""Mayor"", ""_text"": { ""_guid"": ""intro.1"" } },
			{ ""_character"": ""Rita"", ""_text"": { ""_guid"": ""intro.2"" } } ] },
		{ ""$type"": ""SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay.HideFloatingFinger"" } ] }";
	const string Library = @"{ ""_lookUp"": { ""keys"": [ ""intro.1"", ""intro.2"" ], ""values"": [ ""Welcome to town."", ""Let's build."" ] }, ""_language"": {} }";

	static IEnumerator Run(IPlotPointDelegate plotPoint, List<string> calls)
	{
		foreach (PlotPointAction action in plotPoint.data.actions)
			yield return action.Perform(plotPoint);
		calls.Add("end");
	}

	[Fact]
	public void DialogueLinesWaitForTapsInOrderThenTheFingerIsHidden()
	{
		EngineLoop.Reset();
		TestResources.Use(("Intro", Sequence), ("English", Library));
		LocalizationManager.Init(null);
		LocalizationManager.Instance.SetLibrary(Resources.Load<LocalizationLibrary>("English"));
		var finger = new GameObject("FloatingFinger");
		PlotPointDialog.floatingFinger = finger;

		var plotPoint = new RecordingPlotPoint { data = Resources.Load<PlotPointSequenceData>("Intro") };
		new Task(Run(plotPoint, plotPoint.calls));
		Assert.True(EngineLoop.RunUntil(() => plotPoint.waiting, 2));
		Assert.Equal(new[] { "Mayor: Welcome to town.", "continue True" }, plotPoint.calls);
		plotPoint.waiting = false;
		Assert.True(EngineLoop.RunUntil(() => plotPoint.waiting, 2));
		Assert.False(finger == null);
		plotPoint.waiting = false;
		Assert.True(EngineLoop.RunUntil(() => plotPoint.calls.Contains("end"), 2));

		Assert.Equal(new[] { "Mayor: Welcome to town.", "continue True", "continue False", "bubble Mayor False",
			"Rita: Let's build.", "continue True", "continue False", "bubble Rita False", "end" }, plotPoint.calls);
		Assert.True(finger == null);
	}
}
