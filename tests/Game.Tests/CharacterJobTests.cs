using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SoltaVex.GenericStore;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CharacterJobTests
{
	private static string Play(params string[] commands)
	{
		return PlayerRun.Run(PlayerRun.NewSaveFolder(), "game", PlayerRun.PassIntro.Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	// The amount a HUD bar shows in the n-th listing of the top HUD (the last by default).
	private static int Amount(string output, string bar, int listing = -1)
	{
		// The minus sign is allowed so a negative amount still parses. A listing index past the
		// last one throws.
		MatchCollection matches = Regex.Matches(output, bar + " \\[" + bar + "\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"(-?[0-9]+)");
		return int.Parse(matches[listing < 0 ? matches.Count - 1 : listing].Groups[1].Value);
	}

	// What the Player printed from the command's first use on.
	private static string After(string output, string command)
	{
		// The command must be echoed as a whole line "> command". If it never was, IndexOf gives
		// -1 and Substring throws.
		return output.Substring(output.IndexOf("> " + command + "\n"));
	}

	// What the Player printed for the command's first use alone.
	private static string Listing(string output, string command)
	{
		string after = After(output, command);
		// The search starts at 2 to skip this command's own "> " and ends at the next echo. Every
		// run ends with quit, so one always follows.
		return after.Substring(0, after.IndexOf("> ", 2));
	}

	/// <summary>
	/// The first six steps reach the crowbar and its wait; the four taps after it step through the
	/// crate's rewards.
	/// </summary>
	private static readonly string[] OpenTimerTrunk = { "tap StoreButton Press", "wait 0.3", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5",
		"tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5",
		"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
		"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5" };

	[Fact]
	public void TheFreeTimerTrunkOpensWithTheCrowbarItsRewardsLandAndItWaitsForItsInterval()
	{
		// Take(6) stops after the crowbar, so the currency group is listed before the rewards are
		// tapped through.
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
		// This is the first listing of the button after going back to the map, and its badge is
		// gone.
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
		// A payout shown as 10 should then show about 15; one either side allows for whole-number
		// display.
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
	public void AfterTheRevealsOfTheUpgradeAndOfTheNewCharacterTheHudIsBackAndHeIsInTheCharacterList()
	{
		// Three Ricky cards and 10 liquor cover the rare level-1 upgrade of 2 cards and 5 liquor.
		string save = PlayerRun.StartedSave(userData =>
		{
			((IList)((GSObject)userData.data["cards"]).data["collection"]).Add(new CardCollection("Ricky", 3));
			userData.data["liquors"] = 10.0;
		});
		// Each reveal plays its plot point (two lines, a tap each) with the HUD hidden.
		string output = PlayerRun.Run(save, "game", "wait 0.3", "list HudManager/BottomHud/CharacterButton", "tap CharacterButton Press", "wait 0.3",
			"tap ScreenManager/CharacterScreen/Characters/Container/CharacterCard(Clone) HandleCardPressed", "wait 0.3",
			"tap UpgradeCharacterCardDialog(Clone) HandleUpgradeButtonPressed", "wait 2", "tap HudManager/TopHud get_alpha",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 2", "tap HudManager/TopHud get_alpha",
			"tap HardGoal HandleClaimButtonPressed", "wait 0.5", "tap GoalClaimedDialog(Clone) HandleCloseButtonPress", "wait 2",
			"tap NewCharacterDialog(Clone) HandleTap", "wait 1", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 3",
			"tap HudManager/TopHud get_alpha", "tap HudManager/BottomHud get_alpha", "tap CharacterButton Press", "wait 0.5", "list ScreenManager/CharacterScreen/Characters",
			"tap CharacterScreen HandleGalleryPressed", "wait 0.5", "list ScreenManager/SwagScreen", "quit");

		Assert.DoesNotContain("Exception", output);
		// The upgrade the save affords has the character screen's badge from the start.
		Assert.Contains("_notificationImage [Image]", Listing(output, "list HudManager/BottomHud/CharacterButton"));
		// Four reads of the HUD's alpha: hidden during the upgrade's plot point, then shown after
		// it, and after the new character's plot point for both bars.
		Assert.Equal(new[] { "0", "1", "1", "1" }, Regex.Matches(output, "CanvasGroup.get_alpha returned ([0-9.]+)").Select(match => match.Groups[1].Value));
		// The character button answers taps again once the HUD is back.
		Assert.Contains("Button.Press returned True", After(output, "tap HudManager/BottomHud get_alpha"));
		string list = Listing(output, "list ScreenManager/CharacterScreen/Characters");
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"BUBBLES\"", list);
		// The upgrade took a character to level 2.
		Assert.Contains("_levelText [TextMeshProUGUI] text=\"2\"", list);
		// The gallery has a slot for each of the data's five characters; the three owned show.
		string gallery = Listing(output, "list ScreenManager/SwagScreen");
		Assert.Contains("_progressText [TextMeshProUGUI] text=\"Characters Owned: 3/5\"", gallery);
		Assert.Equal(3, Regex.Matches(gallery, "\\[CharacterSlot\\]\n +_image \\[Image\\]\n").Count);
		Assert.Contains("Bubbles [CharacterSlot]\n    _image [Image]\n", gallery);
	}

	[Fact]
	public void TheLegendaryTrunksCharacterJoinsItsRewardsLandAndHeIsMarkedNewUntilTheCharacterScreenIsSeen()
	{
		// After its guaranteed epic, two of its three other items are drawn, and all but one of those are characters: Trevor is the one the season allows.
		string save = PlayerRun.StartedSave(userData => userData.data["hashCoins"] = 100.0);
		string output = PlayerRun.Run(save, "game", "wait 0.1", "tap StoreButton Press", "wait 0.3", "tap EpicTrunkCard(Clone) OnCardPressed", "wait 0.5",
			"tap TrunkConfirmDialog(Clone)/_buyButton Press", "wait 0.5", "tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5",
			"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
			"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "list CrateDialog(Clone)", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
			"tap NewCharacterDialog(Clone) HandleTap", "wait 1", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.3", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 2",
			"list HudManager/BottomHud/CharacterButton", "tap CharacterButton Press", "wait 0.5", "list ScreenManager/CharacterScreen/Characters",
			"tap MapButton Press", "wait 0.5", "list HudManager/BottomHud/CharacterButton", "quit");

		Assert.DoesNotContain("Exception", output);
		string crate = Listing(output, "list CrateDialog(Clone)");
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"TREVOR\"", crate);
		Assert.Contains("_rarityText [TextMeshProUGUI] text=\"Epic\"", crate);
		// What the crate showed is what the save holds: Trevor, and the hash coins it drew (the 100 paid; shown whole).
		string saved = File.ReadAllText(Path.Combine(save, "localDataStore.json"));
		Assert.Contains("\"characterDataName\":\"Trevor\"", saved);
		int drawn = Regex.Matches(crate, "_cardHeader \\[TextMeshProUGUI\\] text=\"HASHCOINS\"\\s+_cardFooter \\[TextMeshProUGUI\\] text=\"x([0-9]+)\"").Sum(match => int.Parse(match.Groups[1].Value));
		// Starting at 100 and paying 100 leaves what the crate drew. The cast drops any fraction,
		// since the crate shows whole numbers.
		Assert.Equal(drawn, (int)double.Parse(Regex.Match(saved, "\"hashCoins\":([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
		// The character button's badge and the card's new mark, until the screen has been seen.
		Assert.Contains("_notificationImage [Image]", Listing(output, "list HudManager/BottomHud/CharacterButton"));
		string list = Listing(output, "list ScreenManager/CharacterScreen/Characters");
		// Only cards listed from Trevor's name on may carry the badge, and none before it may.
		Assert.Contains("_newBadge", list.Substring(list.IndexOf("text=\"TREVOR\"")));
		Assert.DoesNotContain("_newBadge", list.Substring(0, list.IndexOf("text=\"TREVOR\"")));
		Assert.DoesNotContain("_notificationImage", Listing(After(output, "tap MapButton Press"), "list HudManager/BottomHud/CharacterButton"));
	}

	[Fact]
	public void TheTimerTrunkIsFreeAgainAfterItsIntervalAndTheStoreBadgeAndTheMapAttractShowItUntouched()
	{
		// The free trunk was taken 44 s ago; the data's interval is 60 s. A look at the store clears its new-cards badge.
		string save = PlayerRun.StartedSave(userData => userData.data["lastCrateCollectTime"] = DateTime.Now.AddSeconds(-44));
		// 44 s ago plus the 16 s wait below reach the 60 s interval, so the trunk turns free
		// between the two pairs of listings.
		string output = PlayerRun.Run(save, "game", "tap StoreButton Press", "wait 0.3", "tap MapButton Press", "wait 0.3",
			"list HudManager/BottomHud/StoreButton", "list ScreenManager/MapScreen/TimerTrunkAttract",
			"wait 16", "list HudManager/BottomHud/StoreButton", "list ScreenManager/MapScreen/TimerTrunkAttract",
			"tap TimerTrunkAttract OnButtonClicked", "wait 0.5", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5", "list CrateDialog(Clone)", "quit");

		Assert.DoesNotContain("Exception", output);
		string before = After(output, "tap MapButton Press");
		Assert.DoesNotContain("_notificationImage", Listing(before, "list HudManager/BottomHud/StoreButton"));
		// The attract shows its Container only while the trunk is free.
		Assert.DoesNotContain("Container", Listing(before, "list ScreenManager/MapScreen/TimerTrunkAttract"));
		string after = After(output, "wait 16");
		Assert.Contains("_notificationImage [Image]", Listing(after, "list HudManager/BottomHud/StoreButton"));
		Assert.Contains("Container", Listing(after, "list ScreenManager/MapScreen/TimerTrunkAttract"));
		Assert.Contains("CrateDialog(Clone) [", After(output, "tap TimerTrunkAttract OnButtonClicked"));
	}

	private static string Equation(string source)
	{
		// Builds an equation as the data writes it, with its source as a string rather than a
		// number.
		return "{ \"_equation\": { \"_currentEquationSource\": \"" + source + "\" } }";
	}

	private static string Item(string type, string rarity, string weight, string min, string max)
	{
		// Weight, min and max are equation sources, so numbers come in as strings.
		return "{ \"_weight\": " + Equation(weight) + ", \"_item\": { \"$type\": \"" + type + "\", \"_rarity\": \"" + rarity + "\", \"_rewardQuantityMin\": "
			+ Equation(min) + ", \"_rewardQuantityMax\": " + Equation(max) + " } }";
	}

	// Crates as the data writes them, loaded as the game loads assets; their equations bound to an economy service as at boot.
	private static CrateData[] LoadCrates(params string[] crates)
	{
		// Clears whatever scene an earlier test left before the crates are loaded.
		EngineLoop.Reset();
		// Crates are named Crate0, Crate1 and so on in argument order, the names Resources.Load
		// uses below.
		TestResources.Use(crates.Select((crate, i) => ("Crate" + i, "{ \"$type\": \"CrateData\", " + crate + " }")).ToArray());
		var economy = new GameObject("Economy");
		// Left inactive; the service becomes the main one only through its private static _main.
		economy.SetActive(false);
		// The field is static and outlives the test, so the crate test sets it back to null before
		// finishing.
		typeof(EconomyService).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, economy.AddComponent<EconomyService>());
		return crates.Select((crate, i) => Resources.Load<CrateData>("Crate" + i)).ToArray();
	}

	[Fact]
	public void CrateContentsAreDrawnByWeightWithTheGuaranteedRarityFirstAndAmountsWithinTheirRange()
	{
		CrateData[] crates = LoadCrates(
			"\"_numberOfRewards\": 1, \"_contents\": [ " + Item("HashCoinsCrateItemData", "Epic", "0", "1", "3") + ", " + Item("LiquorsCrateItemData", "Common", "1", "2", "5")
				+ ", " + Item("HashCoinsCrateItemData", "Common", "3", "4", "8") + " ]",
			"\"_numberOfRewards\": 2, \"_guaranteedRarity\": \"Rare\", \"_numberOfGuaranteedRarityRewards\": 1, \"_contents\": [ "
				+ Item("LiquorsCrateItemData", "Common", "100", "1", "1") + ", " + Item("HashCoinsCrateItemData", "Rare", "1", "1", "1") + " ]",
			"\"_numberOfRewards\": 3, \"_contents\": [ " + Item("LiquorsCrateItemData", "Common", "1", "1", "1") + ", " + Item("HashCoinsCrateItemData", "Rare", "1", "1", "1") + " ]");
		CrateItemDataBase zeroWeight = crates[0].contents[0].item, liquor = crates[0].contents[1].item;

		// Weights 0 : 1 : 3, one reward a crate: the weightless item never comes, the others about a quarter and three quarters.
		var drawn = new List<CrateItemDataBase>();
		for (int i = 0; i < 400; i++)
		{
			drawn.AddRange(crates[0].GetCrateContents());
		}
		// One reward a crate, so 400 crates give 400 items.
		Assert.Equal(400, drawn.Count);
		Assert.DoesNotContain(zeroWeight, drawn);
		// Weight 1 of 4 expects 100 of 400. The spread is about 9, so falling outside 60 to 140
		// takes a wide miss.
		Assert.InRange(drawn.Count(item => item == liquor), 60, 140);
		// Amounts fall anywhere in the item's range.
		double[] liquors = Enumerable.Range(0, 200).Select(i => liquor.GetRewardItemQuantity()).ToArray();
		// The range is 2 to 5. A spread above 2 shows the amounts reach near both ends rather than
		// sticking at one value.
		Assert.True(liquors.All(amount => amount >= 2 && amount <= 5) && liquors.Max() - liquors.Min() > 2);

		// The guaranteed rare comes first however light its weight, then the rest.
		for (int i = 0; i < 50; i++)
		{
			// The weights are 100 to 1, yet the rare item leads in every one of the 50 draws.
			Assert.Equal(new[] { crates[1].contents[1].item, crates[1].contents[0].item }, crates[1].GetCrateContents());
		}
		// More rewards than items and no cash to make up for them: the crate gives nothing.
		Assert.Empty(crates[2].GetCrateContents());
		// Set back to null so no later test finds this service as _main.
		typeof(EconomyService).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		EngineLoop.Reset();
	}

	[Fact]
	public void CharacterUpgradesCostTheirRaritysCardsAndLiquorPerLevelAndNothingPastTheLastLevel()
	{
		EngineLoop.Reset();
		Application.SetPaths(null, null, null);
		string game = Application.dataPath;
		// The real settings asset from the game's data, not one built by the test.
		TestResources.Use(("CoreSettings", File.ReadAllText(Path.Combine(game, "StreamingAssets", "AssetBundles", "Android", "Local", "data", "Settings", "CoreSettings.asset.json"))));
		CoreConfigurationData settings = Resources.Load<CoreConfigurationData>("CoreSettings");

		// The data's tables: an epic character's third level costs 3 cards and 10 liquor a level more, and no cash; there is no fifth.
		UpgradeCosts costs = settings.GetUpgradeCostsByRarity(ItemRarity.Epic, 2, true);
		// Index 2 is the third level: 3 × 3 = 9 cards and 3 × 10 = 30 liquor.
		Assert.Equal((9, 30.0, 0.0), (costs.cards, costs.liquor, costs.cash));
		// Index 4, a fifth level, has no entry.
		Assert.Null(settings.GetUpgradeCostsByRarity(ItemRarity.Epic, 4, true));
		// A business of the same rarity pays cash as well, from its own table.
		Assert.Equal(500, settings.GetUpgradeCostsByRarity(ItemRarity.Common, 0).cash);
		// ItemRarity.None has no table.
		Assert.Null(settings.GetUpgradeCostsByRarity(ItemRarity.None, 0, true));
		EngineLoop.Reset();
	}
}
