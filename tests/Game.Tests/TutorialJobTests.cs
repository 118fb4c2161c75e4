using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay;
using UnityEngine;
using Xunit;

public class TutorialJobTests
{
	// What the Player printed for each typed command, in the order typed (the text before the first command is left out).
	static string[] Answers(string output)
	{
		return output.Split("\n> ").Skip(1).ToArray();
	}

	static string Answer(string[] answers, string command, int occurrence = 0)
	{
		return answers.Where(a => a.StartsWith(command + "\n") || a.StartsWith(command + "\r\n")).ElementAt(occurrence);
	}

	[Fact]
	public void TheIntroPlaysItsShotsOnTapsThenTheMapComesOn()
	{
		string[] answers = Answers(PlayerRun.Run(PlayerRun.NewSaveFolder(), "game",
			"wait 1.5", "list IntroSequence", "tap NextButton Press", "wait 0.1", "list IntroSequence",
			"wait 1.5", "list IntroSequence", "tap NextButton Press", "wait 1.5", "list IntroSequence",
			"list ScreenManager/MapScreen/BusinessList/Businesses", "quit"));

		string first = Answer(answers, "list IntroSequence", 0);
		Assert.Contains("IntroShot01(Clone)", first);
		Assert.Contains("NextButton [Image, Button]", first);
		// The tap brings the second shot; its next button comes a second later.
		string second = Answer(answers, "list IntroSequence", 1);
		Assert.Contains("IntroShot02(Clone)", second);
		Assert.DoesNotContain("IntroShot01(Clone)", second);
		Assert.DoesNotContain("NextButton", second);
		Assert.Contains("NextButton [Image, Button]", Answer(answers, "list IntroSequence", 2));
		// After the last shot the intro goes and the map is shown.
		Assert.Contains("no active object 'IntroSequence'", Answer(answers, "list IntroSequence", 3));
		Assert.Contains("MapPanelItemA(Clone) [MapPanelItem]", Answer(answers, "list ScreenManager/MapScreen/BusinessList/Businesses"));
	}

	[Fact]
	public void TheFirstStartTutorialDimsAndPointsAtTheCollectBubbleUntilTheCarWashIsCollectedAndNotOnALaterStart()
	{
		string save = PlayerRun.NewSaveFolder();
		string[] answers = Answers(PlayerRun.Run(save, "game", PlayerRun.PassIntro.Concat(new[] {
			"wait 1", "list HudManager/Effects", "list ScreenManager/Dialogs",
			"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 2", "list HudManager/Effects",
			"tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.5", "list HudManager/Effects", "list ScreenManager/Dialogs", "quit" }).ToArray()));

		// The car wash's collect bubble is lifted above the dim (a blank stands in its place), with the finger on the car wash.
		string dimmed = Answer(answers, "list HudManager/Effects", 0);
		Assert.Contains("DimScreen(Clone) [DimScreen]", dimmed);
		Assert.Contains("FloatingFinger(Clone) [FloatingFinger", dimmed);
		Assert.Contains("PlotPointDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 0));
		// Adding customers is not what the tutorial waits for; collecting is: then the dim and the finger go and the plot point ends.
		Assert.Contains("DimScreen(Clone)", Answer(answers, "list HudManager/Effects", 1));
		string after = Answer(answers, "list HudManager/Effects", 2);
		Assert.DoesNotContain("DimScreen", after);
		Assert.DoesNotContain("FloatingFinger", after);
		Assert.DoesNotContain("PlotPointDialog", Answer(answers, "list ScreenManager/Dialogs", 1));
		// Saving, held while the plot point played, is back.
		Assert.True(File.Exists(Path.Combine(save, "localDataStore.json")));

		string later = PlayerRun.Run(save, "game", "wait 2", "list HudManager/Effects", "list ScreenManager/Dialogs", "list IntroSequence", "quit");
		Assert.DoesNotContain("DimScreen", later);
		Assert.DoesNotContain("PlotPointDialog", later);
		Assert.DoesNotContain("IntroShot01", later);
		Assert.DoesNotContain("NextButton", later);
	}

	[Fact]
	public void BuyingTheScrapYardPlaysItsPlotPointLineByLineOnTapsThenItsPopup()
	{
		string save = PlayerRun.NewSaveFolder();
		List<string> commands = PlayerRun.PassIntro.ToList();
		// Earn the Scrap Yard's price at the car wash (the first collect also ends the first-start tutorial).
		for (int i = 0; i < 4; i++)
		{
			commands.AddRange(new[] { "wait 3.1", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.2", "tap MapPanelItemA(Clone) UpgradeButtonTapped" });
		}
		commands.AddRange(new[] { "wait 3.1", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.5", "tap MapPanelItemB(Clone) BuyButtonTapped", "wait 0.5",
			"tap NewBusinessDialog(Clone) HandleTap", "wait 1", "list ScreenManager/Dialogs",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "list ScreenManager/Dialogs",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "list ScreenManager/Dialogs",
			"tap FTUEDialog(Clone) HandleCloseButtonPress", "wait 0.5", "list ScreenManager/Dialogs", "quit" });
		string[] answers = Answers(PlayerRun.Run(save, "game", commands.ToArray()));

		// Julian (left slot) says the first line; Cory's (right) waits for the tap.
		string first = Answer(answers, "list ScreenManager/Dialogs", 0).Replace("\r", "");
		Assert.Contains("LeftSlot\n            JulianCharacter(Clone)", first);
		Assert.Contains("RightSlot\n            CoryCharacter(Clone)", first);
		Assert.Contains("LeftBubble\n            Text [TextMeshProUGUI] text=\"The scrap yard is ours now.\"", first);
		Assert.DoesNotContain("RightBubble", first);
		string second = Answer(answers, "list ScreenManager/Dialogs", 1).Replace("\r", "");
		Assert.Contains("RightBubble\n            Text [TextMeshProUGUI] text=\"I will start hauling scrap right away.\"", second);
		Assert.DoesNotContain("LeftBubble", second);
		// After the last line, the popup; closing it ends the plot point.
		string popup = Answer(answers, "list ScreenManager/Dialogs", 2);
		Assert.Contains("_title [TextMeshProUGUI] text=\"Goals\"", popup);
		Assert.Contains("_content [TextMeshProUGUI] text=\"Complete goals to finish the season.\"", popup);
		string closed = Answer(answers, "list ScreenManager/Dialogs", 3);
		Assert.DoesNotContain("PlotPointDialog", closed);
		Assert.DoesNotContain("FTUEDialog", closed);

		// Each line viewed went to Mentor (cached while offline); the purchase is in the save.
		string mentor = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(save, "mentorCachedEvents.dat")));
		Assert.Contains("dialogEvent", mentor);
		Assert.Contains("BusinessUnlockPlotPoint", mentor);
		Assert.Equal(2, File.ReadAllText(Path.Combine(save, "localDataStore.json")).Split("\"purchased\":true").Length - 1);
	}

	const string Sequence = @"{ ""_actions"": [
		{ ""$type"": ""SceneSetup"", ""_setTemplate"": { ""$type"": ""SetTemplate"" },
			""_slotSetup"": [ { ""$type"": ""SetUpSlot"", ""_slotName"": ""Left"" }, { ""$type"": ""SetUpSlot"", ""_slotName"": ""Right"" } ] },
		{ ""$type"": ""DialogueSet"", ""_lines"": [ { ""_character"": ""Julian"" }, { ""_character"": ""Cory"" } ] },
		{ ""$type"": ""HideFloatingFinger"" },
		{ ""$type"": ""DialogueSet"", ""_lines"": [ { ""_character"": ""Ricky"" } ] } ] }";

	[Fact]
	public void GroupActionsFlattenInOrderAndDialogueLinesAreNumberedAcrossSets()
	{
		EngineLoop.Reset();
		string data = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(data, "Resources"));
		File.WriteAllText(Path.Combine(data, "Resources", "Tutorial.asset.json"), Sequence);
		Application.SetPaths(data, null, Path.Combine(data, "persistent"));
		PlotPointSequenceData sequence = Resources.Load<PlotPointSequenceData>("Tutorial");

		PlotPointAction[] flat = sequence.actions.GetFlatActionList().ToArray();
		Assert.Equal(new[] { typeof(SetTemplate), typeof(SetUpSlot), typeof(SetUpSlot), typeof(Dialogue), typeof(Dialogue), typeof(HideFloatingFinger), typeof(Dialogue) },
			flat.Select(a => a.GetType()));
		Dialogue[] lines = flat.OfType<Dialogue>().ToArray();
		Assert.Equal(new[] { "Julian", "Cory", "Ricky" }, lines.Select(l => l.character));
		Assert.Equal(new[] { 1, 2, 3 }, lines.Select(l => sequence.GetDialogActionIndex(l)));
		Assert.Equal(3, sequence.GetTotalDialogActions());
	}
}
