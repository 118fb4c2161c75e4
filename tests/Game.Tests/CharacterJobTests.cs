using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CharacterJobTests
{
	private static string Play(params string[] commands)
	{
		return PlayerRun.Run(PlayerRun.NewSaveFolder(), "game", PlayerRun.PassIntro.Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	// The amount a HUD bar shows in the n-th listing of the top HUD (the last by default).
	private static int Amount(string output, string bar, int listing = -1)
	{
		MatchCollection matches = Regex.Matches(output, bar + " \\[" + bar + "\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"(-?[0-9]+)");
		return int.Parse(matches[listing < 0 ? matches.Count - 1 : listing].Groups[1].Value);
	}

	// What the Player printed from the command's first use on.
	private static string After(string output, string command)
	{
		return output.Substring(output.IndexOf("> " + command + "\n"));
	}

	// What the Player printed for the command's first use alone.
	private static string Listing(string output, string command)
	{
		string after = After(output, command);
		return after.Substring(0, after.IndexOf("> ", 2));
	}

	private static readonly string[] OpenTimerTrunk = { "tap StoreButton Press", "wait 0.3", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5",
		"tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5",
		"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
		"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5" };

	[Fact]
	public void TheFreeTimerTrunkOpensWithTheCrowbarItsRewardsLandAndItWaitsForItsInterval()
	{
		string output = Play(new[] { "list HudManager/BottomHud/StoreButton" }.Concat(OpenTimerTrunk.Take(6)).Concat(new[] { "list CrateDialog(Clone)/_currencyGroup" }).Concat(OpenTimerTrunk.Skip(6))
			.Concat(new[] { "wait 0.5", "list HudManager/TopHud", "list ScreenManager/StoreScreen/TimedTrunks",
			"tap MapButton Press", "wait 0.5", "list HudManager/BottomHud/StoreButton",
			"tap StoreButton Press", "wait 0.3", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 1", "list CrateDialog(Clone)",
			"tap TrunkCard(Clone) OnCardPressed", "wait 0.5", "tap TrunkConfirmDialog(Clone)/_buyButton Press", "wait 0.5", "list ScreenManager/Dialogs" }).ToArray());

		Assert.DoesNotContain("Exception", output);
		// The crate's cash comes first (at least the data's minimum of 50), then its items.
		Assert.Contains("_cardHeader [TextMeshProUGUI] text=\"CASH\"", output);
		Assert.True(Amount(output, "CashBar") >= 100);
		Assert.Matches("_timerText \\[TextMeshProUGUI\\] text=\"[0-9]+s\"", output);
		// The store's badge marks the free trunk until it is taken.
		Assert.Contains("_notificationImage [Image]", Listing(output, "list HudManager/BottomHud/StoreButton"));
		Assert.DoesNotContain("_notificationImage [Image]", Listing(After(output, "tap MapButton Press"), "list HudManager/BottomHud/StoreButton"));
		// Pressed again before its interval: no second crate. A bought trunk without the hash coins: the upsell instead.
		Assert.Contains("no active object 'CrateDialog(Clone)'", Listing(output, "list CrateDialog(Clone)"));
		Assert.Contains("_dialogText [TextMeshProUGUI] text=\"Not enough hash coins\"", Listing(output, "list ScreenManager/Dialogs"));
	}

	[Fact]
	public void TheCharacterScreenListsOwnedAndLockedCharactersAndRefusesAnUpgradeWithoutCards()
	{
		string output = Play("tap CharacterButton Press", "wait 0.5",
			"list ScreenManager/CharacterScreen",
			"tap ScreenManager/CharacterScreen/Characters/Container/CharacterCard(Clone) HandleCardPressed", "wait 1",
			"tap UpgradeCharacterCardDialog(Clone) HandleUpgradeButtonPressed", "wait 1",
			"list UpgradeCharacterCardDialog(Clone)");

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"RICKY\"", output);
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"JULIAN\"", output);
		Assert.Contains("LockedCharacterCard(Clone) [LockedCharacterCardDisplay]", output);
		Assert.Contains("_characterCount [TextMeshProUGUI] text=\"2/5\"", output);
		// No cards and no liquor: the dialog stays with the character at level 1 and its button off.
		string dialog = output.Substring(output.LastIndexOf("> list UpgradeCharacterCardDialog(Clone)"));
		Assert.Contains("_levelText [TextMeshProUGUI] text=\"1\"", dialog);
		Assert.Contains("_cardsOwnedText [TextMeshProUGUI] text=\"0\"", dialog);
		Assert.Contains("_upgradeButton [Button] interactable=false", dialog);
	}

	[Fact]
	public void CardsAndLiquorUpgradeRickyHisCarWashPaysMoreAndTheGoalsNewCharacterIsRevealed()
	{
		const string payout = "list ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemA(Clone)/Timer";
		// Goal: the car wash to 4 customers gives 3 Ricky cards; the free trunk's goal gives hash coins for a case of liquor.
		string output = Play(new[] { "tap MapPanelItemA(Clone) UpgradeButtonTapped", "tap MapPanelItemA(Clone) UpgradeButtonTapped",
			"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.5",
			"tap ScreenManager/MapScreen/GoalDisplay/MediumGoal HandleClaimButtonPressed", "wait 0.5", "tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1",
			payout }.Concat(OpenTimerTrunk).Concat(new[] { "tap MapButton Press", "wait 0.5",
			"tap ScreenManager/MapScreen/GoalDisplay/MediumGoal HandleClaimButtonPressed", "wait 0.5", "tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 1",
			"tap StoreButton Press", "wait 0.3", "tap StoreLiquorCard(Clone) OnCardPressed", "wait 0.5", "tap SmallCardDialog(Clone) OnBuyButtonPressed", "wait 0.5",
			"list HudManager/TopHud", "list HudManager/BottomHud/CharacterButton",
			"tap CharacterButton Press", "wait 0.3",
			"tap ScreenManager/CharacterScreen/Characters/Container/CharacterCard(Clone) HandleCardPressed", "wait 0.5",
			"list UpgradeCharacterCardDialog(Clone)",
			"tap UpgradeCharacterCardDialog(Clone) HandleUpgradeButtonPressed", "wait 2",
			"list HudManager/TopHud", payout,
			"tap ScreenManager/MapScreen/GoalDisplay/HardGoal HandleClaimButtonPressed", "wait 0.5", "list GoalClaimedDialog(Clone)",
			"tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 2",
			"list NewCharacterDialog(Clone)", "tap NewCharacterDialog(Clone) HandleTap", "wait 1",
			"list NewCharacterDialog(Clone)", "list ScreenManager/MapScreen/MainCharacterPanel" }).ToArray());

		Assert.DoesNotContain("Exception", output);
		string dialog = Listing(output, "list UpgradeCharacterCardDialog(Clone)");
		Assert.Contains("_cardsOwnedText [TextMeshProUGUI] text=\"3\"", dialog);
		Assert.Contains("_upgradeButton [Button] interactable=true", dialog);
		// The character screen's badge marks the affordable upgrade.
		Assert.Contains("_notificationImage [Image]", Listing(output, "list HudManager/BottomHud/CharacterButton"));
		// The rare level-1 costs: 2 cards (shown as 1 left on the card) and 5 liquor, no cash.
		Assert.Equal(Amount(output, "LiquorsBar", 0) - 5, Amount(output, "LiquorsBar", 1));
		Assert.Equal(Amount(output, "CashBar", 0), Amount(output, "CashBar", 1));
		// Ricky's payout perk (x1.5) reaches the car wash's payout.
		MatchCollection payouts = Regex.Matches(output, "_payoutText \\[TextMeshProUGUI\\] text=\"([0-9]+)\"");
		double before = int.Parse(payouts[0].Groups[1].Value);
		Assert.InRange(int.Parse(payouts[payouts.Count - 1].Groups[1].Value), before * 1.5 - 1, before * 1.5 + 1);
		// Upgrading Ricky was the hard goal; its reward, Bubbles, is revealed and joins the map.
		Assert.Contains("_footerText [TextMeshProUGUI] text=\"Bubbles joins the crew!\"", output);
		// The reveal's animation plays to its end and shows the continue button; a tap closes it.
		string reveal = Listing(output, "list NewCharacterDialog(Clone)");
		Assert.Contains("_characterName [TextMeshProUGUI] text=\"BUBBLES\"", reveal);
		Assert.Contains("_continueButton", reveal);
		string afterTap = After(output, "tap NewCharacterDialog(Clone) HandleTap");
		Assert.Contains("no active object 'NewCharacterDialog(Clone)'", afterTap);
		Assert.Contains("  Bubbles [MapMainCharacter]", afterTap);
	}

	[Fact]
	public void PresentationsAreShownOneAfterTheOtherUntilTheQueueIsEmpty()
	{
		string output = Play("tap ServiceManager TriggerManualPresentation \"New card\" \"Ricky card x3\"",
			"tap ServiceManager TriggerManualPresentation \"New character\" Bubbles",
			"list HudManager/ItemPresentationController", "wait 0.6", "list HudManager/ItemPresentationController");

		string first = Listing(output, "list HudManager/ItemPresentationController");
		Assert.Contains("_unlockItemTtext [TextMeshProUGUI] text=\"New card\"", first);
		Assert.Contains("_lockItemTtext [TextMeshProUGUI] text=\"Ricky card x3\"", first);
		Assert.DoesNotContain("Item [Animator, ItemPresentation]", Listing(After(output, "wait 0.6"), "list HudManager/ItemPresentationController"));
	}
}
