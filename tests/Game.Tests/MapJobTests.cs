using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;
using Xunit;

// The map's jobs as a player taps them: buy a business, add customers with multi-buy, collect, automate, welcome
// back, renovate with cards.
public class MapJobTests
{
	/// <summary>
	/// The A clone is the car wash's map panel and the B clone is the scrap yard's. "list" prints
	/// each subtree with its texts.
	/// </summary>
	const string CarWash = "ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemA(Clone)";
	const string ScrapYard = "ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemB(Clone)";
	// The first start's tutorial ends with a collect from the car wash (saving waits for it).
	static readonly string[] Tutorial = { "wait 3", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", "list HudManager/TopHud/CashBar" };
	/// <summary>
	/// Multi-buy is switched to its next mode before the upgrade tap. Callers that need to list the
	/// rewards early take only the first two commands, dropping the wait.
	/// </summary>
	static readonly string[] MaxCarWash = { "tap MultiBuyButton OnButtonPressed", "tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 1" };
	/// <summary>
	/// The dialogs are listed between the two taps, so the output shows the auto-collect dialog
	/// that the second tap confirms.
	/// </summary>
	static readonly string[] Automate = { "tap MapPanelItemA(Clone) BuyAutoCollectTapped", "wait 0.5", "list ScreenManager/Dialogs", "tap BuyAutoCollectDialog(Clone) HandleActionButtonPressed", "wait 0.5" };

	static string Play(string save, params string[][] parts)
	{
		// "quit" is always appended, so the Player ends by itself rather than running into
		// PlayerRun's timeout.
		return PlayerRun.Run(save, "game", parts.SelectMany(p => p).Concat(new[] { "quit" }).ToArray());
	}

	static string NewGame(string save, params string[][] parts)
	{
		// Every new game passes the intro and the tutorial first. The tutorial ends with a collect
		// that saving waits for, so without it there would be no save to edit.
		return Play(save, new[] { PlayerRun.PassIntro, Tutorial }.Concat(parts).ToArray());
	}

	// The save changed as if the player had earned more or the clock had moved on, then signed again by the game's own store.
	static void EditSave(string save, params (string pattern, MatchEvaluator replace)[] edits)
	{
		string text = File.ReadAllText(Path.Combine(save, "localDataStore.json"));
		foreach (var edit in edits)
		{
			// Each edit is applied to the whole text in turn. A pattern that matches nothing
			// leaves the text unchanged and raises no error, so a stale pattern shows up only in
			// later assertions.
			text = Regex.Replace(text, edit.pattern, edit.replace);
		}
		// The edited text is parsed and written back through LocalStoreService so that the store
		// signs it. Any save error fails the test.
		new LocalStoreService(save).Save(new JSONParser().RootDeserialize(JsonMapper.ToObject(text)), error => Assert.Null(error));
	}

	static (string, MatchEvaluator) Set(string key, string value)
	{
		// This matches only an unsigned plain number, and every occurrence of the key. For
		// example, Set("cash", "1000.0") turns "cash":57.3 into "cash":1000.0.
		return ("\"" + key + "\":[0-9.]+", m => "\"" + key + "\":" + value);
	}

	static JsonElement UserData(string save)
	{
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(save, "localDataStore.json"))).RootElement.GetProperty("user").GetProperty("userData");
	}

	static JsonElement Business(string save, string name)
	{
		// First throws when no business has this dataName.
		return UserData(save).GetProperty("businesses").EnumerateArray().First(b => b.GetProperty("dataName").GetString() == name);
	}

	// A shown amount: "850", "541.35K", "15.90M".
	static double Amount(string number, string denomination)
	{
		// Any denomination other than K or M counts as 1. For example, ("541.35", "K") gives
		// 541350.
		return double.Parse(number, CultureInfo.InvariantCulture) * (denomination == "K" ? 1e3 : denomination == "M" ? 1e6 : 1);
	}

	// Every amount the HUD's cash bar showed, in order ("99.34 <size=60%>K</size>" is 99340).
	static double[] Cash(string output)
	{
		return Regex.Matches(output, "text=\"([0-9.]+) <size=60%>(\\w?)</size>\"").Select(m => Amount(m.Groups[1].Value, m.Groups[2].Value)).ToArray();
	}

	static string[] Texts(string output, string name)
	{
		return Regex.Matches(output, Regex.Escape(name) + " \\[TextMeshProUGUI\\] text=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
	}

	// BusinessUpgradeCost: BaseUpgradeCost * RampingCoefficient ^ (level - 1) / (UpgradeDiscount * discount), each level rounded up.
	static double CarWashCost(int fromLevel, int count)
	{
		// The sum covers levels fromLevel+1 through fromLevel+count. For example, CarWashCost(1,
		// 5) adds levels 2 to 6: 10 + 11 + 12 + 12 + 13 = 58.
		return Enumerable.Range(fromLevel + 1, count).Sum(level => Math.Ceiling(10 * Math.Pow(1.07, level - 1) / (1 * 1.1)));
	}

	[Fact]
	public void BuyingTheScrapYardSpendsItsCostAndShowsItOwnedButNotWithoutTheCash()
	{
		string save = PlayerRun.NewSaveFolder();
		// The first cash bar listing comes from the tutorial and the second from after the buy
		// tap. Their being equal means the 150 was not spent.
		string poor = NewGame(save, new[] { "tap MapPanelItemB(Clone) BuyButtonTapped", "wait 0.5", "list " + ScrapYard, "list HudManager/TopHud/CashBar" });
		Assert.Contains("_buyingCostText [TextMeshProUGUI] text=\"150\"", poor);
		Assert.True(Cash(poor)[0] < 150 && Cash(poor)[1] == Cash(poor)[0]);
		Assert.False(Business(save, "ScrapYard").GetProperty("purchased").GetBoolean());

		// With 1000 cash the 150 purchase goes through.
		EditSave(save, Set("cash", "1000.0"));
		string output = Play(save, new[] { "tap MapPanelItemB(Clone) BuyButtonTapped", "wait 0.5", "list ScreenManager/Dialogs", "list HudManager/TopHud/CashBar",
			"tap NewBusinessDialog(Clone) HandleTap", "wait 0.5", "list ScreenManager/Dialogs",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.5", "tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.5",
			"tap PlotPointDialog(Clone) HandlePlayerTap", "wait 0.5", "tap FTUEDialog(Clone) HandleCloseButtonPress", "wait 6.5",
			"tap MapPanelItemA(Clone) UpgradeButtonTapped", "tap MapPanelItemB(Clone) UpgradeButtonTapped", "wait 0.5", "list " + CarWash, "list " + ScrapYard, "list HudManager/TopHud/CashBar",
			"tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", "list HudManager/TopHud/CashBar", "tap MapPanelItemB(Clone) CollectPayoutTapped", "wait 1", "list HudManager/TopHud/CashBar" });

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_businessName [TextMeshProUGUI] text=\"Scrap Yard\"", output);
		Assert.Contains("The scrap yard is ours now.", output);
		// After the purchase both businesses take a customer and show their cash waiting; each collect adds its shown payout.
		double[] cash = Cash(output);
		// 1000 − 150 = 850.
		Assert.Equal(850, cash[0]);
		// Each business is at level 2 after one upgrade tap.
		Assert.Equal(new[] { "2", "2" }, Texts(output, "_levelText").TakeLast(2));
		Assert.Equal(2, Regex.Matches(output, "CollectButton \\[Image, Button, Animator\\]").Count);
		double[] payout = Texts(output, "_payoutText").TakeLast(2).Select(double.Parse).ToArray();
		// Each collect may differ by 1 from the shown payout, to allow for rounding.
		Assert.InRange(cash[2] - cash[1], payout[0] - 1, payout[0] + 1);
		Assert.InRange(cash[3] - cash[2], payout[1] - 1, payout[1] + 1);
		Assert.True(Business(save, "ScrapYard").GetProperty("purchased").GetBoolean());
		Assert.True(Business(save, "ScrapYard").GetProperty("isBuilt").GetBoolean());
	}

	[Fact]
	public void MaxMultiBuyTakesWhatTheCashAffordsAtTheEquationsCostsAndStopsAtTheNextBreakpoint()
	{
		string save = PlayerRun.NewSaveFolder();
		string poor = NewGame(save, new[] { "tap MultiBuyButton OnButtonPressed", "wait 0.2", "list " + CarWash,
			"tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 0.5", "list " + CarWash, "list HudManager/TopHud/CashBar" });

		// Max buys as many customers as the cash pays for (about 60 cash: five for 58).
		double cash = Cash(poor)[0];
		// This is the largest count up to 20 whose total fits the cash. Last throws if even a
		// single customer is unaffordable.
		int count = Enumerable.Range(1, 20).Last(n => CarWashCost(1, n) <= cash);
		Assert.Equal(new[] { count.ToString(), "1" }, Texts(poor, "_updgradeMultiplierText"));
		Assert.Equal(CarWashCost(1, count).ToString(), Texts(poor, "_updgradeCostText")[0]);
		// The panel is listed before and after the buy, so the level goes from 1 to 1 + count.
		Assert.Equal(new[] { "1", (1 + count).ToString() }, Texts(poor, "_levelText"));
		Assert.InRange(Cash(poor).Last(), Math.Floor(cash - CarWashCost(1, count)) - 1, cash - CarWashCost(1, count) + 1);

		// With more cash, max stops at the breakpoint of level 10, which gives its crate (50 to 100 cash and an item); x1 comes next.
		// Then, in the same run, the scrap yard's breakpoint: its rewards fly on the pooled sprites the car wash's used, which start
		// at rest again (on seed 23 one that kept its landing speed missed the HUD's loot target).
		EditSave(save, Set("cash", "2000.0"), ("(\"ScrapYard\"[^}]*\"purchased\":)false,\"isBuilt\":false", m => m.Groups[1].Value + "true,\"isBuilt\":true"));
		// Take(2) leaves out MaxCarWash's wait, so the listing at 0.8 catches the rewards before
		// they fly to the HUD.
		string[] both = MaxCarWash.Take(2).Concat(new[] { "wait 0.8", "list " + CarWash + "/_breakpointRewardParent", "wait 1.2", "list " + CarWash,
			"tap MultiBuyButton OnButtonPressed", "wait 0.2", "list " + CarWash, "tap MapPanelItemA(Clone) UpgradeButtonTapped", "wait 2.5", "list " + CarWash, "list HudManager/TopHud/CashBar",
			"tap MultiBuyButton OnButtonPressed", "tap MapPanelItemB(Clone) UpgradeButtonTapped", "wait 0.8", "list " + ScrapYard + "/_breakpointRewardParent", "wait 4", "list HudManager/TopHud/CashBar", "quit" }).ToArray();
		string output = PlayerRun.Run(save, "game", new Dictionary<string, string> { { "UNITY_RANDOM_SEED", "23" } }, both);
		// The output is split at the first scrap yard upgrade tap, so "rich" holds only the car
		// wash part. If that tap never echoes, IndexOf gives −1 and Substring throws.
		string rich = output.Substring(0, output.IndexOf("> tap MapPanelItemB")), yard = output.Substring(rich.Length);

		Assert.DoesNotContain("Exception", output);
		// Max stops at level 10, and the x1 buy that follows makes it 11.
		Assert.Equal(new[] { "10", "10", "11" }, Texts(rich, "_levelText"));
		Assert.Equal(new[] { "15", "1" }, Texts(rich, "_updgradeMultiplierText").Take(2));
		Assert.Equal("S1_CarWash_10", Business(save, "CarWash").GetProperty("unlockedBreakpointIDs")[0].GetString());
		// The crate's rewards show beside the car wash; once they have reached the HUD its cash bar shows the cash won added
		// (whole cash below 10000, so that a sprite landing after the game has cleared its offset shows).
		double won = double.Parse(Regex.Match(rich, "CashBreakpoint\\(Clone\\).*\\s+_amountText \\[TextMeshProUGUI\\] text=\"([0-9]+)").Groups[1].Value);
		Assert.InRange(won, 50, 100);
		// The cost runs from level count+2 through 11, covering both the max buy and the x1 buy.
		// With count 5 that is levels 7 to 11.
		Assert.InRange(Cash(rich).Last() - (2000 - CarWashCost(1 + count, 10 - count) + won), -1, 1);

		// The scrap yard's rewards show too, and each reaches the HUD, which then shows what the save holds.
		Assert.Equal("S1_ScrapYard_10", Business(save, "ScrapYard").GetProperty("unlockedBreakpointIDs")[0].GetString());
		Assert.Matches("_breakpointRewardParent\\s+\\w+Breakpoint\\(Clone\\)", yard);
		// The last cash bar matches the saved cash to within 1, so every reward has landed.
		Assert.InRange(Cash(yard).Last() - UserData(save).GetProperty("cash").GetDouble(), -1, 1);
	}

	[Fact]
	public void CollectingAfterTheCycleAddsTheShownPayoutToTheCashBar()
	{
		string save = PlayerRun.NewSaveFolder();
		// Only the intro is played here, without the tutorial, so this collect is the first.
		string output = Play(save, PlayerRun.PassIntro, new[] { "wait 3", "list " + CarWash + "/Timer", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1",
			"list HudManager/TopHud/CashBar" });

		double payout = double.Parse(Texts(output, "_payoutText")[0]);
		// The test expects 50 cash before the collect, so the cash bar minus 50 is the payout.
		Assert.InRange(Cash(output).Last() - 50, payout - 1, payout + 1);
		Assert.Equal(1, Business(save, "CarWash").GetProperty("numberOfCollect").GetInt32());

		// The scrap yard's 120 is one sprite of 100 and twenty of 1, more than one explosion shows: all of it is still added.
		EditSave(save, ("(\"ScrapYard\"[^}]*\"purchased\":)false,\"isBuilt\":false,\"isCashWaiting\":false", m => m.Groups[1].Value + "true,\"isBuilt\":true,\"isCashWaiting\":true"));
		string yard = Play(save, new[] { "wait 0.5", "list " + ScrapYard + "/Timer", "list HudManager/TopHud/CashBar", "tap MapPanelItemB(Clone) CollectPayoutTapped", "wait 1",
			"list HudManager/TopHud/CashBar" });
		payout = double.Parse(Texts(yard, "_payoutText")[0]);
		Assert.InRange(Cash(yard)[1] - Cash(yard)[0], payout - 1, payout + 1);
	}

	[Fact]
	public void AnAutomatedBusinessCollectsByItselfButNotBeforeItsRequirement()
	{
		// The car wash needs 10 customers first: the dialog says so and its button leads to the store, buying nothing.
		string save = PlayerRun.NewSaveFolder();
		// The first cash bar listing comes from the tutorial. Going back to the map lists it
		// again.
		string early = NewGame(save, Automate, new[] { "tap MapButton Press", "wait 0.3", "list HudManager/TopHud/CashBar" });
		Assert.Contains("_requirementText [TextMeshProUGUI] text=\"<#900000FF>Req: Car Wash lvl 10\"", early);
		Assert.Equal(Cash(early)[0], Cash(early)[1]);
		Assert.False(Business(save, "CarWash").GetProperty("hasAutoCollect").GetBoolean());

		EditSave(save, Set("cash", "100000.0"));
		// MaxCarWash takes the car wash to its level 10 breakpoint, which meets the requirement
		// the first attempt failed.
		string output = Play(save, MaxCarWash, Automate, new[] { "list HudManager/TopHud/CashBar", "wait 4", "list HudManager/TopHud/CashBar" });

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_buyButtonText [TextMeshProUGUI] text=\"500\"", output);
		double[] cash = Cash(output);
		// The two listings are 4 apart with no tap in between, so the rise comes from the
		// automated collect.
		Assert.True(cash[1] > cash[0]);
		Assert.True(Business(save, "CarWash").GetProperty("hasAutoCollect").GetBoolean());
	}

	[Fact]
	public void ComingBackAfterAnHourShowsAndAddsWhatTheAutomatedBusinessEarned()
	{
		string save = PlayerRun.NewSaveFolder();
		NewGame(save);
		EditSave(save, Set("cash", "100000.0"));
		Play(save, MaxCarWash, Automate);
		double before = UserData(save).GetProperty("cash").GetDouble();

		// Both stamps move back one hour, which is 36,000,000,000 ticks. The pattern expects
		// compact JSON with no spaces.
		EditSave(save, ("\"(lastModified|productionStartingTime)\":{\"~dateTicks\":([0-9]+)", m => "\"" + m.Groups[1].Value + "\":{\"~dateTicks\":" + (long.Parse(m.Groups[2].Value) - TimeSpan.TicksPerHour)));
		string output = Play(save, new[] { "wait 0.5", "list ScreenManager/Dialogs", "list " + CarWash + "/Timer", "list HudManager/TopHud/CashBar",
			"pause", "wait 62", "resume", "wait 0.5", "list ScreenManager/Dialogs" });

		Assert.Contains("_titleText [TextMeshProUGUI] text=\"Welcome back!\"", output);
		Assert.Contains("_awayTimeText [TextMeshProUGUI] text=\"1H : 0M\"", output);
		Match shown = Regex.Match(Texts(output, "_cashEarnedText")[0], "^([0-9.]+)(\\w?)$");
		double earned = Amount(shown.Groups[1].Value, shown.Groups[2].Value);
		double payout = double.Parse(Texts(output, "_payoutText")[0]);
		// About 1200 payouts in 3600 seconds, so the check holds for a cycle of about 3 seconds.
		Assert.InRange(earned / payout, 1195, 1210);
		// The cash bar may be up to 20 below the shown amount, which is rounded (K, M). It may be
		// up to 2000 above, for collects made during the run.
		Assert.InRange(Cash(output).Last() - before, earned - 20, earned + 2000);
		// A minute in the background: the dialog again, for that minute.
		Assert.Equal("1M", Texts(output, "_awayTimeText").Last());
		shown = Regex.Match(Texts(output, "_cashEarnedText").Last(), "^([0-9.]+)(\\w?)$");
		// One minute at the same rate gives about 20 payouts.
		Assert.InRange(Amount(shown.Groups[1].Value, shown.Groups[2].Value) / payout, 19, 22);
	}

	[Fact]
	public void RenovatingSpendsTheCardsLiquorAndCashAndRaisesTheLevelButNotWithTooFewCards()
	{
		// A card entry in the store's own typed form, so the save's deserializer reads it as a
		// CardCollection.
		const string Card = "{\"~type\":\"CardCollection, Assembly-CSharp, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null\",\"~guid\":\"00000000-0000-0000-0000-000000000001\",\"cardId\":\"CarWash\",\"amount\":1}";
		string[] renovate = { "tap BusinessUpgradeButton Press", "wait 0.5", "list ScreenManager/BusinessUpgradeScreen/ActiveBusinesses", "tap RenovateButton HandleUpgradeButtonPressed", "wait 0.5", "list ScreenManager/Dialogs" };
		string[] backToMap = { "tap MapButton Press", "wait 0.3" };
		string save = PlayerRun.NewSaveFolder();
		NewGame(save);
		EditSave(save, Set("cash", "100000.0"), Set("liquors", "100.0"), ("\"collection\":\\[\\]", m => "\"collection\":[" + Card + "]"),
			("\"completedGoalIndexes\":\\[\\]", m => "\"completedGoalIndexes\":[0]"));

		// One card owned against two required: the renovate dialog never opens and the level stays
		// at 1.
		string few = Play(save, renovate, backToMap);
		Assert.Equal("1", Texts(few, "_cardsOwnedText")[0]);
		Assert.Equal("/2", Texts(few, "_cardsRequiredText")[0]);
		Assert.DoesNotContain("UpgradeBusinessDialog(Clone)", few);
		Assert.Equal(1, Business(save, "CarWash").GetProperty("cardUpgradeLevel").GetInt32());

		// The \b keeps an amount like 10 from matching. The scrap yard card gets a different ~guid
		// and an amount of 3, and is put first in the list.
		EditSave(save, ("\"cardId\":\"CarWash\",\"amount\":1\\b", m => "\"cardId\":\"CarWash\",\"amount\":5"), ("\"collection\":\\[", m => "\"collection\":[" + Card.Replace("CarWash", "ScrapYard").Replace("1\",", "2\",").Replace(":1}", ":3}") + ","),
			("(\"dataName\":\"ScrapYard\",[^}]*)\"purchased\":false,\"isBuilt\":false", m => m.Groups[1].Value + "\"purchased\":true,\"isBuilt\":true"));
		// Then the scrap yard's, the second RenovateButton of the list.
		string output = Play(save, renovate, new[] { "tap UpgradeBusinessDialog(Clone) HandleUpgradePressed", "wait 5", "tap BusinessUpgradeButton Press", "wait 0.5",
			"tap RenovateButton#2 HandleUpgradeButtonPressed", "wait 0.5", "tap UpgradeBusinessDialog(Clone) HandleUpgradePressed", "wait 2" });

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_nextLevel [TextMeshProUGUI] text=\"Lvl 2\"", output);
		Assert.Equal(2, Business(save, "CarWash").GetProperty("cardUpgradeLevel").GetInt32());
		Assert.Equal(2, Business(save, "ScrapYard").GetProperty("cardUpgradeLevel").GetInt32());
		Assert.Equal(new[] { 0, 3 }, UserData(save).GetProperty("cards").GetProperty("collection").EnumerateArray().Select(card => card.GetProperty("amount").GetInt32()));
		// The two renovations spend 15 of the 100 liquors.
		Assert.Equal(85, UserData(save).GetProperty("liquors").GetDouble());
		Assert.True(UserData(save).GetProperty("cash").GetDouble() < 100000);
	}
}
