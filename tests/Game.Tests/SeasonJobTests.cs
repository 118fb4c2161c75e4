using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SoltaVex.GenericStore;
using Xunit;

public class SeasonJobTests
{
	// After the intro, the first start's tutorial ends with the Car Wash's first collect.
	private static readonly string[] PassTutorial = { "wait 2.5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.5" };

	private static string Play(params string[] commands)
	{
		return PlayerRun.Run(PlayerRun.NewSaveFolder(), "game", PlayerRun.PassIntro.Concat(PassTutorial).Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	// What the Player printed from the command's first use on.
	private static string After(string output, string command)
	{
		return output.Substring(output.IndexOf("> " + command));
	}

	private static string[] Repeat(int times, params string[] commands)
	{
		return Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
	}

	// Three upgrades take the Car Wash to level 4: its goal (3 Ricky cards) is met and claimed.
	private static readonly string[] ClaimCarWashGoal = { "tap MapPanelItemA(Clone) UpgradeButtonTapped", "tap MapPanelItemA(Clone) UpgradeButtonTapped",
		"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.5", "list ScreenManager/MapScreen/GoalDisplay/MediumGoal",
		"tap MediumGoal HandleClaimButtonPressed", "wait 1", "list ScreenManager/Dialogs/GoalClaimedDialog(Clone)",
		"tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1" };

	[Fact]
	public void AGoalMetByPlayIsClaimedForItsRewardAndTheNextGoalOfItsKindAppears()
	{
		const string easyGoal = "list ScreenManager/MapScreen/GoalDisplay/EasyGoal", cashAmount = "list HudManager/TopHud/CashBar/Amount", hashCoinAmount = "list HudManager/TopHud/HashCoinBar/Amount";
		// Two collects from the Car Wash at 4 customers buy the Scrap Yard (150): the easy goal is met and gives 250 cash;
		// the next easy goal counts the cash collected from then on.
		string output = Play(new[] { "list ScreenManager/MapScreen/GoalDisplay" }.Concat(ClaimCarWashGoal)
			.Concat(new[] { "list ScreenManager/MapScreen/GoalDisplay", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 3.2",
			"tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", "tap MapPanelItemB(Clone) BuyButtonTapped", "wait 1", easyGoal, cashAmount,
			"tap EasyGoal HandleClaimButtonPressed", "wait 1", "list GoalClaimedDialog(Clone)", "tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1.5", easyGoal, cashAmount,
			"wait 2", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", easyGoal,
			"tap StoreButton Press", "wait 0.3", "list ScreenManager/StoreScreen/Cards", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5",
			"tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5" }).Concat(Repeat(4, "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5"))
			.Concat(new[] { "tap MapButton Press", "wait 1", hashCoinAmount, "tap MediumGoal HandleClaimButtonPressed", "wait 1", "tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1.5", hashCoinAmount }).ToArray());

		Assert.DoesNotContain("Exception", output);
		string before = output.Substring(0, output.IndexOf("> tap MapPanelItemA(Clone) UpgradeButtonTapped"));
		// Each kind of goal shows its own progress; none is met, so no claim button shows.
		Assert.Contains("_titleText [TextMeshProUGUI] text=\"Buy the Scrap Yard\"", before);
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"0/1\"", before);
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"1/4\"", before);
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"1/2\"", before);
		Assert.DoesNotContain("ClaimButton", before);
		Assert.Contains("ClaimButton [Image, Button] interactable=true", After(output, "list ScreenManager/MapScreen/GoalDisplay/MediumGoal"));
		Assert.Contains("_footerText [TextMeshProUGUI] text=\"You got 3 Ricky cards!\"", output);
		string after = After(output, "tap GoalClaimedDialog(Clone) HandleCloseButtonPress");
		Assert.Contains("_titleText [TextMeshProUGUI] text=\"Open a free trunk\"", after);
		Assert.DoesNotContain("Get the Car Wash to 4 customers", after);
		Assert.Contains("GoalCheckBox(Clone) [Toggle] isOn=true", after);
		Assert.Contains("_bossFightButton [Button] interactable=true", after);
		Assert.Contains("_cardCountText [TextMeshProUGUI] text=\"3/2\"", After(output, "list ScreenManager/StoreScreen/Cards"));
		string bought = After(output, easyGoal);
		Assert.Contains("ClaimButton [Image, Button] interactable=true", bought.Substring(0, bought.IndexOf("> tap")));
		Assert.Contains("_footerText [TextMeshProUGUI] text=\"You got 250 Cash!\"", output);
		int[] collected = Regex.Matches(output, "_progressText \\[TextMeshProUGUI\\] text=\"([0-9]+)/500\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(2, collected.Length);
		Assert.True(collected[1] > collected[0]);
		Assert.True(collected[1] < 500);
		// The HUD gains exactly the 250 cash and, for opening the free trunk, the 5 hash coins the goals name.
		int[] amounts = Regex.Matches(output, "\\nAmount \\[TextMeshProUGUI\\] text=\"([0-9]+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(new[] { 250, 5 }, new[] { amounts[1] - amounts[0], amounts[3] - amounts[2] });
	}

	[Fact]
	public void EndingTheSeasonFightsTheFinaleBossOpensItsCrateAndStartsTheNextSeason()
	{
		var commands = new List<string> { "tap GoalDisplay HandleEndSeasonPressed", "wait 0.3", "tap EndSeasonDialog(Clone) HandleOKButtonPressed", "wait 0.5",
			"list ScreenManager/Dialogs" };
		commands.AddRange(ClaimCarWashGoal);
		commands.AddRange(new[] { "tap GoalDisplay HandleEndSeasonPressed", "wait 0.3", "tap EndSeasonDialog(Clone) HandleOKButtonPressed", "wait 4.8" });
		// Five taps beat the first bar (50), ten more the second (100); each tap does 10.
		commands.AddRange(Repeat(16, "tap FinaleBossFightDialog(Clone) OnScreenTapped", "wait 0.05"));
		commands.AddRange(new[] { "wait 1", "list ScreenManager/Dialogs/FinaleBossWinDialog(Clone)", "tap FinaleBossWinDialog(Clone) OnClaimButtonPressed", "wait 5.5",
			"tap FinaleCrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5" });
		commands.AddRange(Repeat(4, "tap FinaleCrateDialog(Clone) HandleButtonTapped", "wait 0.5"));
		commands.AddRange(new[] { "wait 2", "tap FinaleCrateDialog(Clone) HandleButtonTapped", "wait 2",
			"list ScreenManager/Dialogs", "list HudManager/TopHud/CashBar", "list ScreenManager/MapScreen/GoalDisplay",
			"list ScreenManager/MapScreen/BusinessList/Businesses", "list ScreenManager/MapScreen/MainCharacterPanel",
			"tap NewSeasonDialog(Clone) HandleCloseButtonPress", "wait 1", "tap MapPanelItemA(Clone) BuyButtonTapped", "wait 0.5",
			"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.5", "list ScreenManager/MapScreen/GoalDisplay/EasyGoal",
			"tap CharacterButton Press", "wait 0.5", "list ScreenManager/CharacterScreen/Characters" });
		string output = Play(commands.ToArray());

		Assert.DoesNotContain("Exception", output);
		// Before its goals are met the season does not end.
		Assert.DoesNotContain("FinaleBossFightDialog", output.Substring(0, output.IndexOf("> tap MapPanelItemA(Clone) UpgradeButtonTapped")));
		Assert.Contains("_description [TextMeshProUGUI] text=\"Mr. Lahey is beaten!\"", output);
		string end = output.Substring(output.LastIndexOf("> list ScreenManager/Dialogs"));
		Assert.Contains("_newSeasonTitleText [TextMeshProUGUI] text=\"Season 2: Black Gold\"", end);
		Assert.Contains("Amount [TextMeshProUGUI] text=\"500 ", end);
		Assert.Contains("_topGoalSeasonText [TextMeshProUGUI] text=\"Season 2\"", end);
		Assert.Contains("_titleText [TextMeshProUGUI] text=\"Upgrade the Scrap Yard to level 2\"", end);
		// The new season's map has its own businesses, none bought yet: the starting cash buys the Scrap Yard (150), not the Oil Refinery (2500).
		string map = After(output, "list ScreenManager/MapScreen/BusinessList/Businesses");
		map = map.Substring(0, map.IndexOf("> ", 2));
		Assert.DoesNotContain("CarWashBusiness", map);
		Assert.Matches("OilRefineryBusiness\\(Clone\\)[^>]*?BuyButton \\[Image, Button\\] interactable=false[^>]*?_buyingCostText \\[TextMeshProUGUI\\] text=\"2500\"", map);
		Assert.Matches("ScrapYardBusiness\\(Clone\\)[^>]*?BuyButton \\[Image, Button\\] interactable=true[^>]*?_buyingCostText \\[TextMeshProUGUI\\] text=\"150\"", map);
		// The camera crew, sent anew at the season's start, stays on the new map.
		Assert.Contains("LiquorAdCameraCrew(Clone)", map);
		// The new season's goals count from its own play: the bought Scrap Yard and one more customer.
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"0/40\"", end);
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"2/40\"", After(output, "list ScreenManager/MapScreen/GoalDisplay/EasyGoal"));
		// The crew and their cards carry over: Ricky keeps the goal's three cards.
		Assert.Contains("  Ricky [MapMainCharacter]", After(output, "list ScreenManager/MapScreen/MainCharacterPanel"));
		Assert.Matches("_nameText \\[TextMeshProUGUI\\] text=\"RICKY\"[^>]*?_cardCountText \\[TextMeshProUGUI\\] text=\"3/2\"", After(output, "list ScreenManager/CharacterScreen/Characters"));
	}

	// The boss event's interval timer (two to five minutes) fires at once: its handler is what the timer calls.
	private static readonly string[] BossArrives = { "tap ServiceManager HandleBossEventAvailable", "wait 1", "list ScreenManager/Dialogs/BossEventDialog(Clone)",
		"tap BossEventDialog(Clone) StartBossFight", "wait 1" };

	[Fact]
	public void ABossEventIsBeatenByEnoughTapsInTimeAndOtherwiseGetsAway()
	{
		const string carWash = "list ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemA(Clone)";
		// The Car Wash's next cycle ends while the boss is on it.
		var commands = new List<string> { carWash + "/Timer", "tap ServiceManager HandleBossEventAvailable", "wait 3.5", carWash };
		commands.AddRange(BossArrives.Skip(2));
		// The boss has 30 health and each tap does 10.
		commands.AddRange(Repeat(3, "tap BossFightDialog(Clone) OnScreenTapped", "wait 0.05"));
		commands.AddRange(new[] { "wait 1.5", "list ScreenManager/Dialogs/BossWinDialog(Clone)", "tap BossWinDialog(Clone) OnClaimButtonPressed", "wait 1",
			"tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.5", carWash + "/Timer" });
		commands.AddRange(BossArrives);
		commands.AddRange(Repeat(2, "tap BossFightDialog(Clone) OnScreenTapped", "wait 0.05"));
		commands.AddRange(new[] { "wait 2.5", "list ScreenManager/Dialogs/BossFightDialog(Clone)", "wait 6", "list ScreenManager/Dialogs" });
		string output = Play(commands.ToArray());

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_title [TextMeshProUGUI] text=\"RANDY IS HERE!\"", output);
		Assert.Contains("_stealingText [TextMeshProUGUI] text=\"Randy is stealing your cash!\"", output);
		// While the boss is on the Car Wash its payout is halved and cannot be collected; beaten, he leaves it whole.
		string during = After(output, carWash + "\n");
		Assert.DoesNotMatch("\\n +CollectButton \\[", during.Substring(0, during.IndexOf("> list ScreenManager/Dialogs/BossEventDialog")));
		int[] payouts = Regex.Matches(output.Substring(0, output.LastIndexOf("> tap ServiceManager HandleBossEventAvailable")), "_payoutText \\[TextMeshProUGUI\\] text=\"([0-9]+)\"")
			.Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(3, payouts.Length);
		Assert.InRange(payouts[1], payouts[0] / 2, payouts[0] / 2 + 1);
		Assert.Equal(payouts[0], payouts[2]);
		Assert.Contains("BossWinDialog(Clone) [BossWinDialog, Animator]", output);
		Assert.Matches("_description \\[TextMeshProUGUI\\] text=\"(Ricky chased him off|Julian talked him down|Bubbles scared him away)\\.\"", output);
		// Two taps leave the second boss standing: the timer runs down and he gets away.
		string second = output.Substring(output.LastIndexOf("> tap BossEventDialog(Clone) StartBossFight"));
		Assert.Matches("_TimerText \\[TextMeshProUGUI\\] text=\"[1-5]s\"", second);
		Assert.DoesNotContain("BossWinDialog", second);
		Assert.Contains("BossLoseDialog(Clone) [BossLoseDialog, Animator]", second);
		Assert.Contains("_lossingDescription [TextMeshProUGUI] text=\"He got away with the cash.\"", second);
	}

	[Fact]
	public void ABossOnAnAutomatedCarWashHalvesItsBoostedPayoutAndTheWinnerGetsTheWithheldCash()
	{
		const string timer = "list ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemA(Clone)/Timer";
		string save = PlayerRun.NewSaveFolder();
		PlayerRun.Run(save, "game", PlayerRun.PassIntro.Concat(PassTutorial).Concat(new[] { "quit" }).ToArray());
		// The next trade is due in ten minutes: the restart keeps it.
		DateTime trade = DateTime.Now.AddMinutes(10);
		PlayerRun.ChangeSave(save, userData => { userData.SetProperty(100000.0, "cash"); ((GSObject)userData.data["tradeState"]).SetProperty(trade, "tradeSpawnTime"); });
		// Level 10's breakpoint doubles the Car Wash's payout bonus; automated, it collects by itself while the boss is on it.
		var commands = new List<string> { "tap MultiBuyButton OnButtonPressed", "tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 1",
			"tap MapPanelItemA(Clone) BuyAutoCollectTapped", "wait 0.5", "tap BuyAutoCollectDialog(Clone) HandleActionButtonPressed", "wait 0.5", timer,
			"tap ServiceManager HandleBossEventAvailable", "wait 3.5", timer, "tap BossEventDialog(Clone) StartBossFight", "wait 0.5" };
		commands.AddRange(Repeat(3, "tap BossFightDialog(Clone) OnScreenTapped", "wait 0.05"));
		commands.AddRange(new[] { "wait 1", "list ScreenManager/Dialogs/BossWinDialog(Clone)", "quit" });
		string output = PlayerRun.Run(save, "game", commands.ToArray());

		Assert.DoesNotContain("Exception", output);
		// Halved, not set to half: the boosted payout (twice the plain one) drops to the plain one.
		int[] payouts = Regex.Matches(output, "_payoutText \\[TextMeshProUGUI\\] text=\"([0-9]+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		Assert.Equal(2, payouts.Length);
		Assert.InRange(payouts[1], payouts[0] / 2, payouts[0] / 2 + 1);
		// The half he kept from each collect is the winner's prize.
		int withheld = int.Parse(Regex.Match(output, "_cashAmount \\[TextMeshProUGUI\\] text=\"([0-9]+)\"").Groups[1].Value);
		Assert.True(withheld >= payouts[1]);
		Assert.Contains("\"tradeSpawnTime\":{\"~dateTicks\":" + trade.Ticks + "}", File.ReadAllText(Path.Combine(save, "localDataStore.json")));
	}

	[Fact]
	public void ACharacterOffersATradeThePlayerCanAffordAndTheTradeSwapsTheCards()
	{
		var commands = new List<string>(ClaimCarWashGoal);
		// The trade interval timer (30 to 60 seconds) fires at once: its handler is what the timer calls.
		commands.AddRange(new[] { "tap ServiceManager HandleTradeAvailable", "wait 0.3", "list ScreenManager/MapScreen/MainCharacterPanel/Julian",
			"tap Julian/TradeBubble Press", "wait 1", "list ScreenManager/Dialogs/TradingDialog(Clone)",
			"tap TradingDialog(Clone) HandleYesButtonPress", "wait 1", "list ScreenManager/Dialogs/TradeCompleteDialog(Clone)",
			"tap TradeCompleteDialog(Clone) HandleCloseButtonPress", "wait 1",
			"tap ServiceManager HandleTradeAvailable", "wait 0.3", "list ScreenManager/MapScreen/MainCharacterPanel/Julian",
			"tap StoreButton Press", "wait 0.3", "list ScreenManager/StoreScreen/Cards" });
		string output = Play(commands.ToArray());

		Assert.DoesNotContain("Exception", output);
		string offer = After(output, "list ScreenManager/MapScreen/MainCharacterPanel/Julian");
		Assert.Contains("TradeBubble [Image, Button] interactable=true", offer.Substring(0, offer.IndexOf("> tap")));
		// Julian takes two Ricky cards (of the three the goal gave) for a Car Wash card.
		string trading = After(output, "list ScreenManager/Dialogs/TradingDialog(Clone)");
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"RICKY\"", trading);
		Assert.Contains("_quantityText [TextMeshProUGUI] text=\"x2\"", trading);
		Assert.Contains("_yesButton [Button] interactable=true", trading);
		Assert.Contains("_title [TextMeshProUGUI] text=\"Trade complete\"", output);
		// With one Ricky card left the same trade cannot be afforded, so Julian offers nothing.
		string later = output.Substring(output.LastIndexOf("> list ScreenManager/MapScreen/MainCharacterPanel/Julian"));
		Assert.DoesNotContain("TradeBubble", later.Substring(0, later.IndexOf("> tap")));
		string cards = After(output, "list ScreenManager/StoreScreen/Cards");
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"CAR WASH\"", cards);
		Assert.Contains("_cardCountText [TextMeshProUGUI] text=\"1/2\"", cards);
		Assert.DoesNotContain("text=\"0/2\"", cards);
	}
}
