using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay;
using SoltaVex.GenericStore;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel. These tests share engine-wide state (the
/// data paths set by TestResources.Use and EngineLoop.Reset), so running them in parallel would let
/// one test's setup leak into another.
/// </summary>
[Collection("Engine")]
public class TutorialJobTests
{
	// What the Player printed for each typed command, in the order typed (the text before the first command is left out).
	static string[] Answers(string output)
	{
		// Every answer starts with the echoed command after the "> " prompt, and Answer matches on
		// that.
		return output.Split("\n> ").Skip(1).ToArray();
	}

	static string Answer(string[] answers, string command, int occurrence = 0)
	{
		// Requiring the line break after the command keeps "list X" from also matching "list X/Y".
		// Both line endings are accepted. The occurrence counts only answers to exactly this
		// command text, and ElementAt throws if there are fewer answers than that.
		return answers.Where(a => a.StartsWith(command + "\n") || a.StartsWith(command + "\r\n")).ElementAt(occurrence);
	}

	[Fact]
	public void TheIntroPlaysItsShotsOnTapsThenTheMapComesOn()
	{
		// Each tap is followed by a 0.1 s listing, taken before the next button's one-second delay
		// has passed, and then a 1.5 s listing, taken after it.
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

		// The car wash's collect bubble is lifted above the dim (a blank stands in its place), with the finger on the car wash; while a plot point
		// plays the map shows only a highlighted bubble, so this one stays hidden and the collect is tapped on the car wash itself.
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

		// A second run on the same save folder checks that neither the intro nor the first-start
		// tutorial plays again.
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
		// The number of "\"purchased\":true" occurrences is the number of pieces minus one: a text
		// with two occurrences splits into 3 pieces. The count of 2 is the car wash plus the Scrap
		// Yard. The match needs the JSON written with no space after the colon.
		Assert.Equal(2, File.ReadAllText(Path.Combine(save, "localDataStore.json")).Split("\"purchased\":true").Length - 1);
	}

	/// <summary>
	/// This sequence is shared by two tests. It ends just after the goal plot point's second line
	/// is tapped, so what follows in each test starts from the same point.
	/// </summary>
	static readonly string[] ClaimCarWashGoal = { "tap MapPanelItemA(Clone) UpgradeButtonTapped", "tap MapPanelItemA(Clone) UpgradeButtonTapped",
		"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.3", "tap MediumGoal HandleClaimButtonPressed", "wait 0.5",
		"tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1.5", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.5" };

	[Fact]
	public void AfterTheFirstGoalTheTutorialLeadsToTheFreeTrunkAndEachWaitHoldsUntilItsOwnEvent()
	{
		// The first collect ends the first-start tutorial before the goal is claimed.
		string[] answers = Answers(PlayerRun.Run(PlayerRun.NewSaveFolder(), "game", PlayerRun.PassIntro.Concat(new[] { "wait 2.5", "tap MapPanelItemA(Clone) CollectPayoutTapped" })
			.Concat(ClaimCarWashGoal).Concat(new[] { "list ScreenManager/Dialogs", "tap NewGoalDialog(Clone) HandleCloseButtonPress", "wait 0.3", "list HudManager/Effects",
			"tap StoreButton Press", "wait 1.5", "list HudManager/Effects", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5",
			"tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5", "list HudManager/Effects",
			"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
			"list HudManager/Effects", "list ScreenManager/Dialogs", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "list ScreenManager/Dialogs",
			"tap FTUEDialog(Clone) HandleCloseButtonPress", "wait 0.5", "list ScreenManager/Dialogs", "tap MapButton Press", "wait 0.5", "list ScreenManager/Dialogs", "quit" }).ToArray()));

		// After the lines, the new goal; then the store button is lifted above the dim, with the finger on it.
		Assert.Contains("NewGoalDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 0));
		string store = Answer(answers, "list HudManager/Effects", 0);
		Assert.Contains("StoreButton [Image, Button, ScreenButton]", store);
		Assert.Contains("FloatingFinger(Clone)", store);
		// In the store the free trunk joins it and the finger goes; the dim stays until the trunk is opened, not when the crowbar is used.
		string trunk = Answer(answers, "list HudManager/Effects", 1);
		Assert.Contains("TimerTrunkCard(Clone) [TimerTrunkCard]", trunk);
		Assert.DoesNotContain("FloatingFinger", trunk);
		Assert.Contains("TimerTrunkCard(Clone) [TimerTrunkCard]", Answer(answers, "list HudManager/Effects", 2));
		Assert.DoesNotContain("DimScreen", Answer(answers, "list HudManager/Effects", 3));
		// Opened is not closed: the popup waits for the trunk's dialog to close. Then the plot point waits for a goal check to find its goal done: back on the map.
		Assert.DoesNotContain("FTUEDialog", Answer(answers, "list ScreenManager/Dialogs", 1));
		Assert.Contains("PlotPointDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 1));
		Assert.Contains("_title [TextMeshProUGUI] text=\"Free trunks\"", Answer(answers, "list ScreenManager/Dialogs", 2));
		Assert.Contains("PlotPointDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 3));
		Assert.DoesNotContain("PlotPointDialog", Answer(answers, "list ScreenManager/Dialogs", 4));
	}

	[Fact]
	public void AfterTheSecondGoalTheCollectBubbleIsLitAboveTheDimAndEachWaitHoldsUntilItsOwnEvent()
	{
		// The save starts with the easy goal's first entry done and its second current. The cash
		// is there so the upgrade, automate and buy taps later in the run go through.
		string save = PlayerRun.StartedSave(userData =>
		{
			var easyGoal = (GSObject)userData.data["easyGoalState"];
			((IList)easyGoal.data["completedGoalIndexes"]).Add(0);
			easyGoal.data["currentGoalIndex"] = 1;
			userData.data["cash"] = 1000.0;
		});
		// The dialog listing taken before the goal claim is index 0, so the automate dialog's
		// listing is index 1.
		string[] answers = Answers(PlayerRun.Run(save, "game", new[] { "wait 0.5", "list ScreenManager/Dialogs" }.Concat(ClaimCarWashGoal).Concat(new[] {
			"wait 3", "list HudManager/Effects", "tap CollectButton Press", "wait 0.3", "list HudManager/Effects",
			"tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.3", "list HudManager/Effects", "tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.3", "list HudManager/Effects",
			"tap MapPanelItemA(Clone) BuyAutoCollectTapped", "wait 0.5", "list ScreenManager/Dialogs", "tap BuyAutoCollectDialog(Clone) HandleCloseButtonPress", "wait 2",
			"list HudManager/Effects", "tap MapPanelItemB(Clone) BuyButtonTapped", "wait 0.5", "list HudManager/Effects", "list ScreenManager/Dialogs",
			"tap FTUEDialog(Clone) HandleCloseButtonPress", "wait 0.5", "list ScreenManager/Dialogs", "quit" }).ToArray()));

		// The car wash's collect bubble is lifted above the dim and shown (the first-start tutorial only dims it); tapping it goes on.
		string collect = Answer(answers, "list HudManager/Effects", 0);
		Assert.Contains("CollectButton [Image, Button, Animator] interactable=true", collect);
		Assert.Contains("FloatingFinger(Clone)", collect);
		// Then the add-customers button; collecting is not what this waits for, adding a customer is.
		Assert.Contains("LevelBubble [Image, Button]", Answer(answers, "list HudManager/Effects", 1));
		Assert.Contains("LevelBubble [Image, Button]", Answer(answers, "list HudManager/Effects", 2));
		Assert.Contains("AutoCollectButton [Image, Button]", Answer(answers, "list HudManager/Effects", 3));
		// Opening the automate dialog is not closing it; closing it leads on to the scrap yard's buy button, and buying it to the popup.
		Assert.Contains("BuyAutoCollectDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 1));
		Assert.Contains("PlotPointDialog(Clone)", Answer(answers, "list ScreenManager/Dialogs", 1));
		string buy = Answer(answers, "list HudManager/Effects", 4);
		Assert.Contains("BuyButton [Image, Button]", buy);
		Assert.Contains("FloatingFinger(Clone)", buy);
		Assert.DoesNotContain("DimScreen", Answer(answers, "list HudManager/Effects", 5));
		Assert.Contains("_content [TextMeshProUGUI] text=\"More customers, more cash. An automated business collects by itself; a new one brings its own crew.\"",
			Answer(answers, "list ScreenManager/Dialogs", 2));
		// Closing the popup ends the plot point.
		Assert.DoesNotContain("PlotPointDialog", Answer(answers, "list ScreenManager/Dialogs", 3));
	}

	[Fact]
	public void TrevorJoiningPlaysHisIntroLineByLineAfterTheNewCharacterDialog()
	{
		// Season 2, the oil refinery automated: its hard goal, whose reward is Trevor, is done.
		string save = PlayerRun.StartedSave(userData =>
		{
			// Seasons are counted from 0, so 1 is the second season.
			userData.data["season"] = 1;
			// Index 2 in the businesses list is the oil refinery.
			var refinery = (GSObject)((IList)userData.data["businesses"])[2];
			refinery.data["purchased"] = true;
			refinery.data["isBuilt"] = true;
			refinery.data["hasAutoCollect"] = true;
		});
		string[] answers = Answers(PlayerRun.Run(save, "game", "wait 0.5", "list ScreenManager/Dialogs", "tap HardGoal HandleClaimButtonPressed", "wait 0.5",
			"tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 2", "list ScreenManager/Dialogs", "tap NewCharacterDialog(Clone) HandleTap", "wait 1.5",
			"list ScreenManager/Dialogs", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "list ScreenManager/Dialogs",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.5", "list ScreenManager/Dialogs", "quit"));

		// The intro comes once the new character dialog is closed: Trevor (left slot) says the first line, Julian the second.
		Assert.DoesNotContain("PlotPointDialog", Answer(answers, "list ScreenManager/Dialogs", 1));
		string first = Answer(answers, "list ScreenManager/Dialogs", 2).Replace("\r", "");
		Assert.Contains("LeftSlot\n            TrevorCharacter(Clone)", first);
		Assert.Contains("LeftBubble\n            Text [TextMeshProUGUI] text=\"I heard you boys need a hand with the oil.\"", first);
		Assert.Contains("RightBubble\n            Text [TextMeshProUGUI] text=\"Trevor! Welcome to the crew. Do not blow anything up.\"", Answer(answers, "list ScreenManager/Dialogs", 3).Replace("\r", ""));
		// Listing 4 is taken after the last line's tap, when the intro has ended.
		Assert.DoesNotContain("TrevorCharacter", Answer(answers, "list ScreenManager/Dialogs", 4));
		string mentor = Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(save, "mentorCachedEvents.dat")));
		Assert.Contains("TrevorUnlockPlotPoint", mentor);
	}

	[Fact]
	public void TheSecondFinaleHoldsItsCountdownForTheLinesAndPausesTheFightForItsPopup()
	{
		// Season 2 with its four goals done: its end can be fought.
		string save = PlayerRun.StartedSave(userData =>
		{
			userData.data["season"] = 1;
			// Two goals each in the easy and medium states make up the season's four.
			foreach (string goals in new[] { "easyGoalState", "mediumGoalState" })
			{
				var state = (GSObject)userData.data[goals];
				((IList)state.data["completedGoalIndexes"]).Add(0);
				((IList)state.data["completedGoalIndexes"]).Add(1);
				state.data["currentGoalIndex"] = 2;
			}
		});
		// Listing only the fight dialog keeps its children at a fixed indent in the answer.
		const string fight = "list ScreenManager/Dialogs/FinaleBossFightDialog(Clone)";
		string output = PlayerRun.Run(save, "game", "wait 0.5", "tap GoalDisplay HandleEndSeasonPressed", "wait 0.3",
			"tap EndSeasonDialog(Clone) HandleOKButtonPressed", "wait 1", fight, "list ScreenManager/Dialogs/PlotPointDialog(Clone)", "wait 4", fight,
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 4.5", fight, "list ScreenManager/Dialogs/FTUEDialog(Clone)",
			"wait 1", fight, "tap FTUEDialog(Clone) HandleCloseButtonPress", "wait 1.5", fight, "quit");
		string[] answers = Answers(output);

		// Lahey's line holds the countdown; after the lines it goes on to the fight.
		Assert.Contains("LeftBubble\n          Text [TextMeshProUGUI] text=\"This is the end of the road, boys.\"", Answer(answers, "list ScreenManager/Dialogs/PlotPointDialog(Clone)").Replace("\r", ""));
		// Listing 0 comes 1 s after the fight opens and listing 1 comes 4 s later. Both still show
		// "3", because the countdown does not run while the lines are up.
		Assert.Contains("_countdownText [TextMeshProUGUI] text=\"3\"", Answer(answers, fight, 0));
		Assert.Contains("_countdownText [TextMeshProUGUI] text=\"3\"", Answer(answers, fight, 1));
		// Once it starts, the fight is paused (dimmed, its clock held) while the popup is up, and goes on when it is closed.
		Assert.Contains("_content [TextMeshProUGUI] text=\"Every tap hits him. Fill the bars before the time runs out.\"", Answer(answers, "list ScreenManager/Dialogs/FTUEDialog(Clone)"));
		// Listing 2 is taken 4.5 s after the last line and listing 3 one second later, both with
		// the popup up. An unchanged timer shows the fight's clock is held.
		foreach (int paused in new[] { 2, 3 })
		{
			Assert.Contains("_timerText [TextMeshProUGUI] text=\"30s\"", Answer(answers, fight, paused));
			// The two leading spaces match _dimScreen as a child of the fight dialog rather than
			// the name anywhere in its text.
			Assert.Contains("  _dimScreen", Answer(answers, fight, paused));
		}
		string resumed = Answer(answers, fight, 4);
		Assert.DoesNotContain("_dimScreen", resumed);
		// Listing 4 is taken 1.5 s after the popup closes, by which time the clock has moved off
		// 30s.
		Assert.DoesNotContain("text=\"30s\"", resumed);
		// The whole output is checked, so an exception logged anywhere in the run fails the test.
		Assert.DoesNotContain("Exception", output);
	}

	/// <summary>
	/// SceneSetup is a group whose children are its template followed by its slots. "$type" picks
	/// each action's class.
	/// </summary>
	const string Sequence = @"{ ""_actions"": [
		{ ""$type"": ""SceneSetup"", ""_setTemplate"": { ""$type"": ""SetTemplate"" },
			""_slotSetup"": [ { ""$type"": ""SetUpSlot"", ""_slotName"": ""Left"" }, { ""$type"": ""SetUpSlot"", ""_slotName"": ""Right"" } ] },
		{ ""$type"": ""DialogueSet"", ""_lines"": [ { ""_character"": ""Julian"" }, { ""_character"": ""Cory"" } ] },
		{ ""$type"": ""HideFloatingFinger"" },
		{ ""$type"": ""DialogueSet"", ""_lines"": [ { ""_character"": ""Ricky"" } ] } ] }";

	[Fact]
	public void GroupActionsFlattenInOrderAndDialogueLinesAreNumberedAcrossSets()
	{
		// Engine state is reset before this test's data folder is set up, so nothing from an
		// earlier test in the collection carries over.
		EngineLoop.Reset();
		TestResources.Use(("Tutorial", Sequence));
		PlotPointSequenceData sequence = Resources.Load<PlotPointSequenceData>("Tutorial");

		PlotPointAction[] flat = sequence.actions.GetFlatActionList().ToArray();
		// A group is replaced in place by its children, in their listed order. Each dialogue set
		// is replaced by its lines.
		Assert.Equal(new[] { typeof(SetTemplate), typeof(SetUpSlot), typeof(SetUpSlot), typeof(Dialogue), typeof(Dialogue), typeof(HideFloatingFinger), typeof(Dialogue) },
			flat.Select(a => a.GetType()));
		Dialogue[] lines = flat.OfType<Dialogue>().ToArray();
		Assert.Equal(new[] { "Julian", "Cory", "Ricky" }, lines.Select(l => l.character));
		// Dialogue numbers start at 1 and run on across sets. Ricky is 3 even though a
		// non-dialogue action comes between his set and the previous one.
		Assert.Equal(new[] { 1, 2, 3 }, lines.Select(l => sequence.GetDialogActionIndex(l)));
		Assert.Equal(3, sequence.GetTotalDialogActions());
	}
}
