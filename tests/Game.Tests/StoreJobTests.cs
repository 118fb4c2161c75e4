/*
 * Plays the store as a player would and checks the printed UI together with the save each run
 * leaves behind. Most cases start from SaveWith, which plays the intro once, then copies that save
 * into a fresh folder and edits it (hash coins, cash, liquors, store or promo state) before the
 * game starts on it. Cases that need store prices or promos go through RunConnected, which runs
 * the player against a loopback backend that is started and stopped around the run. The last case
 * skips the player process and assembles the store pieces in-process, capturing the purchasing
 * controller so the test can start purchases and approve one.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SoltaVex.GenericStore;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The store's jobs as a player taps them: buy cards, trunks, liquor and time skips with hash coins; hash coins and
// promos for real money (billing answers unpaid); a promo's timer running out.
[Collection("Engine")]
public class StoreJobTests
{
	/// <summary>
	/// Set on the first SaveWith call and reused by all later ones, so the intro is played only
	/// once per test process.
	/// </summary>
	static string _playedSave;

	// A save of a game played past its intro, with what a player would have earned put into it (the save signed again).
	static string SaveWith(Action<GSObject> change)
	{
		// The base save is only read afterwards: each caller gets a copy, so one test's edits
		// never reach another test.
		if (_playedSave == null)
		{
			_playedSave = PlayerRun.NewSaveFolder();
			PlayerRun.Run(_playedSave, "game", PlayerRun.PassIntro.Concat(new[] { "quit" }).ToArray());
		}
		string save = PlayerRun.NewSaveFolder();
		// Only the save file itself is carried over; ChangeSave then applies the caller's edit to
		// that copy alone.
		File.Copy(Path.Combine(_playedSave, "localDataStore.json"), Path.Combine(save, "localDataStore.json"));
		PlayerRun.ChangeSave(save, change);
		return save;
	}

	/// <summary>
	/// Marks the first business in the save's list as auto-collecting and starts its production
	/// now; saves edited this way open with a WelcomeBackDialog, which the tests close before
	/// anything else.
	/// </summary>
	static void AutomateCarWash(GSObject userData)
	{
		var carWash = (GSObject)((IList)userData.data["businesses"])[0];
		carWash.data["hasAutoCollect"] = true;
		carWash.data["productionStartingTime"] = DateTime.Now;
	}

	static JToken SavedUserData(string save)
	{
		// Reads user.userData from the save file, so it reflects only what the game wrote before
		// it quit.
		return JObject.Parse(File.ReadAllText(Path.Combine(save, "localDataStore.json")))["user"]["userData"];
	}

	// The Player against the loopback backend, which also answers the connection check: the store is connected.
	static string RunConnected(string save, params string[] commands)
	{
		// Port 0 lets the system choose a free port; stopping in finally frees the server even
		// when the run or its assertions throw.
		var server = Services.BackendServer.Start(0);
		try
		{
			return PlayerRun.RunWithServer(server, save, commands);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TheStoreListsCardsTrunksLiquorHashCoinsAndTimeSkipsWithTheirPrices()
	{
		string save = SaveWith(AutomateCarWash);
		// The welcome dialog has to be closed first, or the store button tap would not reach the
		// store.
		string output = PlayerRun.Run(save, "game", "wait 0.5", "tap WelcomeBackDialog(Clone) HandleCloseButtonPress", "tap StoreButton Press", "wait 0.3", "list ScreenManager/StoreScreen", "quit");

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"JULIAN\"", output);
		Assert.Contains("_trunkCostText [TextMeshProUGUI] text=\"100\"", output);
		Assert.Contains("_currencyText [TextMeshProUGUI] text=\"20\"", output);
		// Carriage returns are removed so the trailing newline pins the whole text to x50, not
		// just a prefix of a longer number.
		Assert.Contains("_quantityText [TextMeshProUGUI] text=\"x50\"\n", output.Replace("\r", ""));
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"TRUCKLOAD OF LIQUOR\"", output);
		Assert.Contains("_nameText [TextMeshProUGUI] text=\"4 HOURS LATER\"", output);
		// No connection to the store: the hash coin packs have no price.
		Assert.Contains("_priceText [TextMeshProUGUI] text=\"N/A\"", output);
		// The card timer shows minutes and seconds left until the store deals its next cards.
		Assert.Matches("_cardTimerText \\[TextMeshProUGUI\\] text=\"[0-9]+m[0-9]+s\"", output);
	}

	[Fact]
	public void BuyingACardAndATrunkSpendsTheirPriceAndTooFewHashCoinsShowTheUpsell()
	{
		// Traced numbers: 25 hash coins less the card's price of 5 leaves 20, which is too few for
		// the epic trunk; the liquors fall from 10 to 0, so the first trunk bought here is paid in
		// liquor.
		string save = SaveWith(userData => { userData.data["hashCoins"] = 25.0; userData.data["liquors"] = 10.0; });
		string output = PlayerRun.Run(save, "game", "tap StoreButton Press", "wait 0.3",
			"list ScreenManager/StoreScreen/TimeSkips",
			"tap StoreCharacterCard(Clone) HandleCardPressed", "wait 0.3", "tap \"Store Card Dialog(Clone)\" HandleBuyButtonPressed", "wait 0.3",
			"list \"ScreenManager/Dialogs/Store Card Dialog(Clone)\"", "tap \"Store Card Dialog(Clone)\" HandleCloseButtonPress", "wait 0.3",
			"tap TrunkCard(Clone) OnCardPressed", "wait 0.3", "tap TrunkConfirmDialog(Clone)/_buyButton Press", "wait 0.5", "list ScreenManager/Dialogs",
			"tap EpicTrunkCard(Clone) OnCardPressed", "wait 0.3", "tap TrunkConfirmDialog(Clone)/_buyButton Press", "wait 0.5", "list ScreenManager/Dialogs/HashcoinUpsellDialog(Clone)",
			"quit");

		Assert.DoesNotContain("Exception", output);
		// No business is automated yet: the time skips stay locked.
		Assert.DoesNotContain("TimeSkipCard(Clone)", output);
		// The epic card's price rises with each bought (5 + 3 per card bought).
		Assert.Contains("_cardCountText [TextMeshProUGUI] text=\"1/3\"", output);
		// The dialog listed after the purchase already shows the next price: 5 plus 3 for the one
		// card bought is 8.
		Assert.Contains("_buyButtonText [TextMeshProUGUI] text=\"8\"", output);
		// The first trunk bought opens as a bronze crate.
		Assert.Contains("BronzeCrateModel(Clone) [Animator, Crate]", output);
		Assert.Contains("_dialogText [TextMeshProUGUI] text=\"Not enough hash coins\"", output);
		JToken userData = SavedUserData(save);
		Assert.Equal(20.0, (double)userData["hashCoins"]);
		Assert.Equal(0.0, (double)userData["liquors"]);
		// The purchase is stored by card type with a count, the count the price rule reads.
		Assert.Contains(userData["storeState"]["cardPurchases"], purchase => (string)purchase["cardType"] == "Julian" && (int)purchase["amount"] == 1);
	}

	[Fact]
	public void BuyingLiquorGivesItsQuantityForItsPriceAndTooFewHashCoinsShowTheUpsell()
	{
		// Traced numbers: 7 hash coins minus the liquor pack's 5 leaves 2, which is too few for a
		// second pack, so the upsell shows instead.
		string save = SaveWith(userData => userData.data["hashCoins"] = 7.0);
		string output = PlayerRun.Run(save, "game", "tap HudManager HandleAddLiquorsButtonPressed", "wait 0.3",
			"tap StoreLiquorCard(Clone) OnCardPressed", "wait 0.3", "list ScreenManager/Dialogs", "tap SmallCardDialog(Clone) OnBuyButtonPressed", "wait 0.3",
			"tap StoreLiquorCard(Clone) OnCardPressed", "wait 0.3", "tap SmallCardDialog(Clone) OnBuyButtonPressed", "wait 0.3",
			"list ScreenManager/Dialogs", "list HudManager/TopHud", "quit");

		Assert.DoesNotContain("Exception", output);
		// The HUD's add button opens the store at its liquor cards.
		Assert.DoesNotContain("No Liquor Card Found", output);
		Assert.Contains("_rewardQuantity [TextMeshProUGUI] text=\"x10\"", output);
		Assert.Contains("HashcoinUpsellDialog(Clone)", output);
		// 10 liquors is exactly one pack's x10, so only the first buy went through.
		Assert.Equal(new[] { 2.0, 10.0 }, new[] { (double)SavedUserData(save)["hashCoins"], (double)SavedUserData(save)["liquors"] });
	}

	[Fact]
	public void BuyingHashCoinsForMoneyIsDeclinedByBillingAndTheErrorShows()
	{
		// A fresh save run with a connection, so the store can load real product prices, unlike
		// the N/A shown offline.
		string save = PlayerRun.NewSaveFolder();
		string output = RunConnected(save, PlayerRun.PassIntro.Concat(new[] { "tap HudManager HandleAddHashCoinsButtonPressed", "wait 0.3", "list ScreenManager/StoreScreen/HashCoins",
			"tap HashCoinsCardDisplay(Clone) OnCardPressed", "wait 0.3", "tap SmallCardDialog(Clone) OnBuyButtonPressed", "wait 0.5",
			"list ScreenManager/Dialogs", "list HudManager/TopHud/HashCoinBar", "quit" }).ToArray());

		Assert.DoesNotContain("No HashCoins Card Found", output);
		Assert.Contains("_priceText [TextMeshProUGUI] text=\"$0.99\"", output);
		// The billing answers unpaid by default, so the buy reaches the failure path; the hash
		// coin bar of the fresh save stays at 0.
		Assert.Contains("Purchase failed: PaymentDeclined", output);
		Assert.Contains("_content [TextMeshProUGUI] text=\"The purchase could not be completed.\"", output);
		Assert.Matches("HashCoinBar \\[HashCoinBar\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"0\"", output);
	}

	[Fact]
	public void ATimeSkipPaysTheIdleCashMovesProductionOnAndRefreshesTheStoreCards()
	{
		// Traced numbers: 12 hash coins less 5 for the card leaves 7, the skip's 5 leaves 2, and
		// the second skip is refused with the upsell. The card is bought first so that the refresh
		// the skip brings has a purchase to forget.
		string save = SaveWith(userData => { AutomateCarWash(userData); userData.data["hashCoins"] = 12.0; userData.data["cash"] = 1000.0; });
		string output = PlayerRun.Run(save, "game", "wait 0.5", "tap WelcomeBackDialog(Clone) HandleCloseButtonPress", "tap StoreButton Press", "wait 0.3",
			"tap StoreCharacterCard(Clone) HandleCardPressed", "wait 0.3", "tap \"Store Card Dialog(Clone)\" HandleBuyButtonPressed", "wait 0.3",
			"tap \"Store Card Dialog(Clone)\" HandleCloseButtonPress", "wait 0.3",
			"tap TimeSkipCard(Clone) OnCardPressed", "wait 0.3", "list ScreenManager/Dialogs", "tap TimeSkipConfirmDialog(Clone) OnBuyButtonPressed", "wait 0.5",
			"list ScreenManager/Dialogs/TimeSkipLaterDialog(Clone)", "list HudManager/TopHud/CashBar", "tap TimeSkipLaterDialog(Clone) HandleCloseButtonPress", "wait 2",
			"list HudManager/TopHud/CashBar",
			"tap TimeSkipCard(Clone) OnCardPressed", "wait 0.3", "tap TimeSkipConfirmDialog(Clone) OnBuyButtonPressed", "wait 0.3",
			"list ScreenManager/Dialogs/HashcoinUpsellDialog(Clone)", "quit");

		Assert.DoesNotContain("Exception", output);
		// The reward quantity comes from the confirm dialog listing; the dialog shown after the
		// skip must show the same text.
		string reward = Regex.Match(output, "_rewardQuantity \\[TextMeshProUGUI\\] text=\"([^\"]+)\"").Groups[1].Value;
		Assert.NotEqual("", reward);
		Assert.Contains("_completeText [TextMeshProUGUI] text=\"You skipped 1 hours.\"", output);
		Assert.Contains("_rewardText [TextMeshProUGUI] text=\"" + reward + "\"", output);
		// The cash bar leaves out the skipped time's cash until the dialog's close hands it over, all of it.
		double[] shown = Regex.Matches(output, "Amount \\[TextMeshProUGUI\\] text=\"([0-9.]+) <size=60%>(K?)<")
			.Select(match => double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) * (match.Groups[2].Value == "K" ? 1000 : 1)).ToArray();
		// The reward is read as a K figure, so "8.4K" is taken as 8400.
		double skipped = double.Parse(reward.TrimEnd('K'), CultureInfo.InvariantCulture) * 1000;
		// The window allows for the rounding of the shown figures and for the cash produced during
		// the two-second wait.
		Assert.InRange(shown[1] - shown[0], skipped - 20, skipped + 100);
		Assert.Contains("_dialogText [TextMeshProUGUI] text=\"Not enough hash coins\"", output);
		JToken userData = SavedUserData(save);
		Assert.Equal(2.0, (double)userData["hashCoins"]);
		// Starting from 1000, cash above 10000 shows the skipped hour's earnings were kept.
		Assert.True((double)userData["cash"] > 10000);
		// An hour is the store's card interval: the skip brought the next refresh, which forgets the cards bought.
		Assert.Empty(userData["storeState"]["cardPurchases"]);
		// Dates are stored as ticks under "~dateTicks"; a reset within the last five minutes shows
		// it happened during this run.
		Assert.True(DateTime.Now - new DateTime((long)userData["storeState"]["lastStoreResetTime"]["~dateTicks"]) < TimeSpan.FromMinutes(5));
	}

	[Fact]
	public void ACardCostsMoreForEachBoughtUntilTheStoreDealsNewCardsOnSchedule()
	{
		// The store's cards were dealt 59m50s ago (they last an hour) and Julian's card has been bought twice since.
		string save = SaveWith(userData =>
		{
			// 3590 seconds ago leaves ten seconds of the hour; the three slots are fixed so the
			// first character card is Julian.
			var storeState = (GSObject)userData.data["storeState"];
			storeState.data["lastStoreResetTime"] = DateTime.Now.AddSeconds(-3590);
			storeState.data["slot1CardData"] = "Julian"; storeState.data["slot2CardData"] = "Ricky"; storeState.data["slot3CardData"] = "CarWash";
			storeState.AddItemToListProperty(new StoreState.CardPurchaseData("Julian", 2), "cardPurchases");
		});
		string output = PlayerRun.Run(save, "game", "tap StoreButton Press", "wait 0.3", "tap StoreCharacterCard(Clone) HandleCardPressed", "wait 0.3",
			"list ScreenManager/StoreScreen/_cardTimerText", "list \"ScreenManager/Dialogs/Store Card Dialog(Clone)\"", "wait 11",
			"list ScreenManager/StoreScreen/_cardTimerText", "list \"ScreenManager/Dialogs/Store Card Dialog(Clone)\"", "quit");

		Assert.DoesNotContain("Exception", output);
		// The output is split at the echo of the wait 11 command: before holds the state ahead of
		// the deal, dealt the state after it.
		string before = output.Substring(0, output.IndexOf("> wait 11")), dealt = output.Substring(before.Length);
		// An epic card costs 5 hash coins and 3 more for each bought since the cards were dealt.
		Assert.Matches("_cardTimerText \\[TextMeshProUGUI\\] text=\"[0-9]+s\"", before);
		// 5 plus 3 for each of the two earlier buys gives 11; after the deal, with no purchases
		// left, it is back to 5.
		Assert.Contains("_buyButtonText [TextMeshProUGUI] text=\"11\"", before);
		// The 11-second wait outlasts the roughly ten seconds left, so the deal and its
		// notification fall inside it.
		Assert.Matches("Scheduled \\[\\w+\\] New cards are in the store\\.", dealt);
		Assert.Matches("_cardTimerText \\[TextMeshProUGUI\\] text=\"59m[0-9]+s\"", dealt);
		Assert.Contains("_buyButtonText [TextMeshProUGUI] text=\"5\"", dealt);
		JToken storeState = SavedUserData(save)["storeState"];
		Assert.Empty(storeState["cardPurchases"]);
		Assert.True(DateTime.Now - new DateTime((long)storeState["lastStoreResetTime"]["~dateTicks"]) < TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void TheSeasonPromoShowsWithItsTimerAndReminders()
	{
		string save = PlayerRun.NewSaveFolder();
		// A fresh connected save lets the promo check pick the season pack on the first start.
		string output = RunConnected(save, PlayerRun.PassIntro.Concat(new[] { "wait 1", "list HudManager/BottomHud/PromoAttract",
			"tap PromoAttract OnButtonPressed", "wait 0.5", "list ScreenManager/Dialogs", "quit" }).ToArray());

		Assert.Contains("Promo is about to become active: SeasonOnePack", output);
		Assert.Matches("Scheduled \\[\\w+\\] Last chance: the season pack ends in an hour!", output);
		// 47h or 48h both pass, so a promo of about two days matches whether or not any time has
		// passed since it began.
		Assert.Matches("_timerText \\[TextMeshProUGUI\\] text=\"4[78]h[0-9]+m[0-9]+s\"", output);
		Assert.Contains("_hashCoinsText [TextMeshProUGUI] text=\"80\\nHash Coins!\"", output);
	}

	[Fact]
	public void APromoWhoseTimeRunsOutShowsItsLastChance()
	{
		// The promo's expiry is put 12 seconds past the moment the save is edited, so the listing
		// at 0.5 seconds shows a seconds-only timer and the later listing comes close to expiry.
		string save = SaveWith(userData => ((GSObject)userData.data["promoState"]).data["promoExpirationTime"] = DateTime.Now.AddSeconds(12));
		string output = RunConnected(save, "wait 0.5", "list HudManager/BottomHud/PromoAttract", "wait 9", "list ScreenManager/Dialogs", "quit");

		Assert.Matches("_timerText \\[TextMeshProUGUI\\] text=\"[0-9]+s\"", output);
		Assert.Contains("Promo is about to expire: SeasonOnePack", output);
		Assert.Contains("_timerText [TextMeshProUGUI] text=\"Last chance!\"", output);
	}

	[Fact]
	public void TheNextSeasonOffersItsStarterPackWithItsTimer()
	{
		// The first season's one goal is met: ending it beats the finale boss, and the next season's promo check finds its starter pack.
		string save = SaveWith(userData => ((IList)((GSObject)userData.data["mediumGoalState"]).data["completedGoalIndexes"]).Add(0L));
		// Ends the season, taps through the boss fight 16 times at 0.05-second intervals, claims
		// the win, pries the finale crate and taps it five times; SelectMany flattens each
		// repeated pair of commands into the list.
		var commands = new[] { "wait 0.5", "tap GoalDisplay HandleEndSeasonPressed", "wait 0.3", "tap EndSeasonDialog(Clone) HandleOKButtonPressed", "wait 4.8" }
			.Concat(Enumerable.Repeat(new[] { "tap FinaleBossFightDialog(Clone) OnScreenTapped", "wait 0.05" }, 16).SelectMany(tap => tap))
			.Concat(new[] { "wait 1", "tap FinaleBossWinDialog(Clone) OnClaimButtonPressed", "wait 5.5", "tap FinaleCrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer" })
			.Concat(Enumerable.Repeat(new[] { "wait 0.5", "tap FinaleCrateDialog(Clone) HandleButtonTapped" }, 5).SelectMany(tap => tap))
			.Concat(new[] { "wait 1.5", "list ScreenManager/Dialogs/StarterPackPromoDialog(Clone)", "quit" });
		string output = RunConnected(save, commands.ToArray());

		Assert.DoesNotContain("Exception", output);
		// The starter pack must not appear before the season ends, so it is searched for only in
		// the output ahead of that tap.
		Assert.DoesNotContain("StarterPack", output.Substring(0, output.IndexOf("> tap GoalDisplay HandleEndSeasonPressed")));
		Assert.Contains("Promo is about to become active: StarterPack", output);
		Assert.Matches("Scheduled \\[\\w+\\] Last chance: the starter pack ends in an hour!", output);
		Assert.Matches("_timerText \\[TextMeshProUGUI\\] text=\"4[78]h[0-9]+m[0-9]+s\"", output);
		JToken userData = SavedUserData(save);
		// The saved season moves to 1 once the first season has ended.
		Assert.Equal(1, (int)userData["season"]);
		Assert.Equal("StarterPack", (string)userData["promoState"]["currentPromoReferenceName"]);
	}

	[Fact]
	public void AStarterPackFoundExpiredAtStartShowsItsLastChanceAndClosingItEndsThePromo()
	{
		// The starter pack's time ran out while the game was closed.
		string save = SaveWith(userData => { var promoState = ((GSObject)userData.data["promoState"]).data;
			// The expiry is set an hour in the past, so the promo has already run out when the
			// game starts.
			promoState["currentPromoReferenceName"] = "StarterPack"; promoState["promoExpirationTime"] = DateTime.Now.AddHours(-1); });
		string output = RunConnected(save, "wait 2", "list ScreenManager/Dialogs", "tap StarterPackPromoDialog(Clone) HandleCloseButtonPress", "wait 0.5",
			"list ScreenManager/Dialogs/BasicDialog(Clone)", "tap BasicDialog(Clone) HandleOkButtonPress", "wait 0.5", "list ScreenManager/Dialogs", "quit");

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("Promo is about to expire: StarterPack", output);
		Assert.Contains("_timerText [TextMeshProUGUI] text=\"Last chance!\"", output);
		// Closed after its time, the pack asks once more; confirmed, the promo ends.
		Assert.Contains("_content [TextMeshProUGUI] text=\"This offer ends soon.\"", output);
		Assert.Contains("Promo is about to become inactive: StarterPack", output);
		// Only the output after the last dialog listing is searched, since the pack's dialog did
		// show earlier.
		Assert.DoesNotContain("PromoDialog(Clone)", output.Substring(output.LastIndexOf("> list ScreenManager/Dialogs")));
		// An empty reference name is what the save holds once no promo is current.
		Assert.Equal("", (string)SavedUserData(save)["promoState"]["currentPromoReferenceName"]);
	}

	// Hands the test the store's controller, whose InitiatePurchase StoreService calls once its activity dialog shows.
	class ControllerCapture : IStoreListener
	{
		/// <summary>
		/// Every call is forwarded here, so StoreService still receives the whole purchasing flow.
		/// </summary>
		readonly IStoreListener _service;
		/// <summary>
		/// Null until OnInitialized runs; the test calls it only after the service reports that it
		/// is initialized.
		/// </summary>
		public IStoreController controller;

		public ControllerCapture(IStoreListener service) { _service = service; }
		/// <summary>
		/// The controller is kept before forwarding, so the test can start purchases directly.
		/// </summary>
		public void OnInitialized(IStoreController storeController, IExtensionProvider extensions) { controller = storeController; _service.OnInitialized(storeController, extensions); }
		public void OnInitializeFailed(InitializationFailureReason error) { _service.OnInitializeFailed(error); }
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) { return _service.ProcessPurchase(args); }
		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) { _service.OnPurchaseFailed(product, reason); }
	}

	[Fact]
	public void APurchaseTheTestApprovesIsVerifiedByTheBackendAndAddsItsHashCoinsWithTheSuccessDialog()
	{
		// The only product registered with the purchasing module below, and the one bought twice.
		const string hashCoins = "com.soltavex.greasymoney.hashcoins_small";
		// Engine state is reset before and after, and the save path points to a new folder, so
		// this run starts clean and leaves no objects behind.
		EngineLoop.Reset();
		Application.SetPaths(null, null, PlayerRun.NewSaveFolder());
		var server = Services.BackendServer.Start(0);
		// The in-process game reads the backend address from this variable, which points it at the
		// loopback server used for receipt checks.
		Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", server.rootUri.ToString());
		FieldInfo configuration = typeof(BackendServiceCallConfiguration).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo dataReady = typeof(DataManager).GetField("_isInitialized", BindingFlags.NonPublic | BindingFlags.Instance);
		// DataManager.instance is shared, so its ready flag, data properties and dialog map are
		// saved here and put back in finally.
		bool dataWasReady = (bool)dataReady.GetValue(DataManager.instance);
		var dataBefore = new[] { "purchaseConfigurationData", "storeConfigurationData", "coreConfigurationData", "uiLocalizationSettings", "localizationMetaData", "localizationLibrary" }
			.Select(name => typeof(DataManager).GetProperty(name)).ToDictionary(property => property, property => property.GetValue(DataManager.instance));
		FieldInfo dialogs = typeof(DataManager).GetField("_dialogPrefabMap", BindingFlags.NonPublic | BindingFlags.Instance);
		object dialogsBefore = dialogs.GetValue(DataManager.instance);
		try
		{
			// What StoreService waits for before it verifies a receipt: the data and the screens are up. What the store
			// screen then reads: the user's data, the store's and the dialogs' settings and the english strings.
			configuration.SetValue(null, null);
			BaseGameController game = new GameObject("GameController").AddComponent<BaseGameController>();
			typeof(BaseGameController).GetProperty("user").SetValue(game, new User());
			// The assets below can only be read once the "data" bundle has loaded; the wait is
			// bounded by 10.
			Assert.True(EngineLoop.RunUntil(() => SoltaVex.Core.AssetManager.Instance.IsBundleLoaded("data"), 10));
			foreach (var loaded in dataBefore)
			{
				// The library loads english.asset; every other property's type name has
				// ConfigurationData replaced by Settings, so a type named StoreConfigurationData
				// would load StoreSettings.asset, and a name without that suffix is used
				// unchanged.
				string asset = loaded.Key.Name == "localizationLibrary" ? "english.asset" : loaded.Key.PropertyType.Name.Replace("ConfigurationData", "Settings") + ".asset";
				loaded.Key.SetValue(DataManager.instance, typeof(SoltaVex.Core.AssetManager).GetMethod("GetAsset").MakeGenericMethod(loaded.Key.PropertyType).Invoke(SoltaVex.Core.AssetManager.Instance, new object[] { asset, "data" }));
			}
			SoltaVex.Services.Localization.LocalizationManager.Init(DataManager.instance.localizationMetaData);
			SoltaVex.Services.Localization.LocalizationManager.Instance.SetLibrary(DataManager.instance.localizationLibrary);
			// Dialog prefabs are keyed by file name without extension, which is the name the
			// screen manager is later asked for.
			dialogs.SetValue(DataManager.instance, DataManager.instance.coreConfigurationData.assetReferenceDialogs.ToDictionary(dialog => Path.GetFileNameWithoutExtension(dialog.path)));
			dataReady.SetValue(DataManager.instance, true);
			ScreenManager screens = new GameObject("ScreenManager").AddComponent<ScreenManager>();
			// The screen manager is marked initialized and given an overlay and a dialog
			// container, so dialogs can open without its usual startup.
			typeof(ScreenManager).GetField("_isInitialized", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screens, true);
			typeof(ScreenManager).GetField("_overlay", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screens, new GameObject("Overlay").AddComponent<UnityEngine.UI.Image>());
			typeof(ScreenManager).GetField("_dialogContainer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screens, new GameObject("Dialogs").transform);
			// The store screen listens to purchases while it shows (OnScreenEnter).
			StoreScreen storeScreen = new GameObject("StoreScreen").AddComponent<StoreScreen>();

			StoreService storeService = new GameObject("ServiceManager").AddComponent<StoreService>();
			var listener = new ControllerCapture(storeService);
			// One consumable product is enough for the price lookup and both purchases.
			UnityPurchasing.Initialize(listener, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct(hashCoins, ProductType.Consumable));
			Assert.True(EngineLoop.RunUntil(() => storeService.initialized, 2));
			Assert.Equal("$0.99", storeService.GetProductByID(hashCoins).metadata.localizedPriceString);

			Product completed = null; PurchaseFailureReason? failed = null;
			// Binds the store screen's own OnPurchaseComplete by name, as the screen would while
			// showing, so the success dialog gets opened.
			storeService.onPurchaseComplete += (Action<Product>)Delegate.CreateDelegate(typeof(Action<Product>), storeScreen, "OnPurchaseComplete");
			storeService.onPurchaseComplete += product => completed = product;
			storeService.onPurchaseFailed += (product, error, reason) => failed = reason;

			// No approval is set, so this first purchase is declined.
			listener.controller.InitiatePurchase(hashCoins);
			Assert.True(EngineLoop.RunUntil(() => failed != null, 2));
			Assert.Equal(PurchaseFailureReason.PaymentDeclined, failed);

			failed = null;
			// Approval is set just before the second InitiatePurchase, so this purchase goes on to
			// the backend check.
			StandardPurchasingModule.TestApproveNextPurchase(hashCoins);
			listener.controller.InitiatePurchase(hashCoins);
			Assert.True(EngineLoop.RunUntil(() => completed != null || failed != null, 10));
			Assert.Null(failed);
			// The receipt must carry the transaction id the backend verified.
			Assert.Contains(completed.transactionID, completed.receipt);
			// The new User starts with no hash coins, so 50 is the small pack's full amount.
			Assert.Equal(50.0, UserData.current.hashCoins);
			PurchaseSuccessfulDialog dialog = null;
			// The dialog may open a few frames after the purchase completes, so it is polled for
			// up to 2.
			Assert.True(EngineLoop.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<PurchaseSuccessfulDialog>()) != null, 2));
			Assert.Equal("Purchase successful", ((TMPro.TextMeshProUGUI)typeof(PurchaseSuccessfulDialog).GetField("_titleText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).text);
			Assert.Equal("You got Hash Coins!", ((TMPro.TextMeshProUGUI)typeof(PurchaseSuccessfulDialog).GetField("_contentText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).text);
		}
		finally
		{
			// Restores everything in reverse of the setup, so later tests in the Engine collection
			// see the original shared state.
			foreach (var loaded in dataBefore) loaded.Key.SetValue(DataManager.instance, loaded.Value);
			dialogs.SetValue(DataManager.instance, dialogsBefore);
			dataReady.SetValue(DataManager.instance, dataWasReady);
			Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", null);
			configuration.SetValue(null, null);
			server.Stop();
			EngineLoop.Reset();
		}
	}
}
