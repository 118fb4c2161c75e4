/*
 * Drives the game's Player through scripted command lists and checks what it prints and what it
 * saves. Play puts the intro and the first-payout tutorial ahead of each scenario and appends
 * quit. The static helpers then parse the output (payout labels, notification times) or the saved
 * localDataStore.json text. Several tests run the Player twice on one save folder and edit a saved
 * time in between with PlayerRun.ChangeSave, so the second run starts seconds before a bonus ends
 * or an ad comes back. RunWithCredit wraps a run in a local BackendServer that holds one credit,
 * and stops the server afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Services;
using SoltaVex.GenericStore;
using Xunit;

// The jobs of ads, offerwall, notifications, sharing, settings, rating and help, played through the Player.
public class AdsAndSettingsJobTests
{
	/// <summary>
	/// Listing this path before and after a bonus change prints the payout labels that Payouts
	/// compares.
	/// </summary>
	const string CarWashTimer = "ScreenManager/MapScreen/BusinessList/Businesses/MapPanelItemA(Clone)/Timer";

	// The intro, then the first tutorial (collect the car wash's first payout), then the commands.
	static string Play(string saveFolder, params string[] commands)
	{
		// Every scenario run through Play starts after this payout collection, so its commands
		// find the map with the tutorial done.
		string[] tutorial = { "wait 5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.5" };
		// Order matters: intro, tutorial, the scenario's commands, then quit, so a caller never
		// has to end the run itself.
		return PlayerRun.Run(saveFolder, "game", PlayerRun.PassIntro.Concat(tutorial).Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	static string Save(string saveFolder)
	{
		// The raw JSON text is matched by substring, so most callers strip spaces first to match
		// whether or not the writer puts a space after colons.
		return File.ReadAllText(Path.Combine(saveFolder, "localDataStore.json"));
	}

	// When the notification with this text is due, as the last "Scheduled" line for it says.
	static DateTime ScheduledAt(string output, string text)
	{
		// Regex.Escape is needed because texts contain "." and other metacharacters. Last() takes
		// the latest scheduling when a notification is scheduled again, and throws when there is
		// none, which fails the test.
		Match match = Regex.Matches(output, "Scheduled \\[\\w+\\] " + Regex.Escape(text) + " at ([0-9: -]+)").Last();
		// The character class also swallows trailing spaces; Trim drops them, because ParseExact
		// rejects extra whitespace. The invariant culture keeps the format independent of the
		// machine's settings.
		return DateTime.ParseExact(match.Groups[1].Value.Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
	}

	// The car wash's payouts as listed, in order (whole numbers as shown).
	static int[] Payouts(string output)
	{
		// Only labels made of digits alone are collected, in output order, so tests index them by
		// the order in which they listed the timer.
		return Regex.Matches(output, "_payoutText \\[TextMeshProUGUI\\] text=\"([0-9]+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	static void AssertNear(DateTime expected, DateTime actual)
	{
		// A minute each way absorbs the gap between the Player's clock reading and this one: for
		// expected now+4h, 3h59m through 4h01m pass.
		Assert.InRange(actual, expected.AddMinutes(-1), expected.AddMinutes(1));
	}

	[Fact]
	public void WatchingVideosDoublesPayoutsStacksTheBonusAndSaysSoWhenNoVideoIsReady()
	{
		string save = PlayerRun.NewSaveFolder();
		// Two videos are watched: one at once, and one after the 2-second wait, when the next
		// video is loaded. The attempts in between see no video.
		string output = Play(save,
			"list " + CarWashTimer,
			"tap VideoAdButton HandleButtonClicked", "wait 0.5",
			"tap VideoAdConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.5",
			"list " + CarWashTimer, "list ScreenManager/Dialogs",
			// Too soon: the next video is still loading.
			"tap VideoAdWithBonusConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.5", "list ScreenManager/Dialogs",
			"tap BasicDialog(Clone) HandleCloseButtonPress",
			"tap VideoAdButton HandleButtonClicked", "wait 0.5", "list ScreenManager/Dialogs",
			"tap BasicDialog(Clone) HandleCloseButtonPress", "wait 2",
			"tap VideoAdButton HandleButtonClicked", "wait 0.5",
			"tap VideoAdWithBonusConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.5",
			"list HudManager/BottomHud/VideoAdButton");

		Assert.DoesNotContain("Exception", output);
		int[] payouts = Payouts(output);
		// The bonus doubles the payout; the extra 1 allows the shown whole number to round up, so
		// from 7 either 14 or 15 passes.
		Assert.InRange(payouts[1], 2 * payouts[0], 2 * payouts[0] + 1);
		Assert.Contains("_watchAnotherVideoText [TextMeshProUGUI] text=\"Watch another video\"", output);
		Assert.Contains("_title [TextMeshProUGUI] text=\"Video error\"", output);
		Assert.Contains("_title [TextMeshProUGUI] text=\"No videos\"", output);
		// Two videos at 2 hours each make 4 hours; a moment later the HUD timer reads 3h59m.
		Assert.Matches("TimerText \\[TextMeshProUGUI\\] text=\"3h59m", output);
		// The end-of-bonus notification is moved to the new end, which is why ScheduledAt takes
		// the last scheduling.
		AssertNear(DateTime.Now.AddHours(4), ScheduledAt(output, "The ad bonus is over. Watch another video to double your profits!"));
		Assert.Contains("\"VideoAd\"", Save(save));
	}

	[Fact]
	public void TheAdBonusIsCappedAtItsMaximumAndEndsWhenItsTimeIsUp()
	{
		string save = PlayerRun.NewSaveFolder();
		// The 2.2 s wait gives the next video time to load, which 0.5 s did not in the test above.
		string[] watchAnother = { "wait 2.2", "tap VideoAdButton HandleButtonClicked", "wait 0.3", "tap VideoAdWithBonusConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.3" };
		// One first video plus four repeats make five videos, 10 hours, against the cap.
		string first = Play(save, new[] { "tap VideoAdButton HandleButtonClicked", "wait 0.3", "tap VideoAdConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.3" }
			.Concat(Enumerable.Repeat(watchAnother, 4).SelectMany(c => c))
			.Concat(new[] { "list ScreenManager/Dialogs", "list HudManager/BottomHud/VideoAdButton" }).ToArray());

		// Five videos of 2 hours make 8 hours at most; at the maximum the success dialog shows instead of "watch another".
		Assert.Contains("VideoAdSuccessDialog(Clone)", first);
		Assert.Contains("_timerText [TextMeshProUGUI] text=\"8h\"", first);
		// The HUD counts down from the capped 8 hours.
		Assert.Matches("TimerText \\[TextMeshProUGUI\\] text=\"7h59m", first);

		// The bonus as saved ends a few seconds after the next start.
		PlayerRun.ChangeSave(save, userData => userData.SetProperty(DateTime.Now.AddSeconds(7), "adBonusEndTime"));

		// The saved end lies 7 s ahead, so the first listing pays with the bonus and the one after
		// the wait pays without it.
		string second = PlayerRun.Run(save, "game", "list " + CarWashTimer, "wait 7", "list " + CarWashTimer, "list HudManager/BottomHud/VideoAdButton", "quit");

		int[] payouts = Payouts(second);
		// Here the first payout is the doubled one, the reverse of the test above.
		Assert.InRange(payouts[0], 2 * payouts[1], 2 * payouts[1] + 1);
		// Only the HUD listing taken after expiry is searched, and it must have no timer.
		Assert.DoesNotContain("TimerText", second.Substring(second.LastIndexOf("> list HudManager")));
		// Once the bonus ends, its saved end time is reset to zero ticks.
		Assert.Contains("\"adBonusEndTime\":{\"~dateTicks\":0}", Save(save).Replace(" ", ""));
	}
	// A time the save keeps (as its ticks) under this name.
	static DateTime SavedTime(string save, string name)
	{
		// The optional spaces allow this to run on unstripped save text. A missing name leaves the
		// group empty, and long.Parse then throws.
		return new DateTime(long.Parse(Regex.Match(save, "\"" + name + "\": ?\\{\"~dateTicks\": ?([0-9]+)").Groups[1].Value));
	}

	[Fact]
	public void TheCameraCrewGivesLiquorForAVideoOnceOneIsReady()
	{
		string save = PlayerRun.NewSaveFolder();
		// With the loaded video spent on the HUD ad, the crew's first attempt gives "Video error";
		// after the 2 s wait the second one succeeds.
		string output = Play(save,
			// The HUD's video uses up the loaded one.
			"tap VideoAdButton HandleButtonClicked", "wait 0.3", "tap VideoAdConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.3",
			"tap VideoAdWithBonusConfirmDialog(Clone) HandleCloseButtonPress",
			"tap LiquorAdCameraCrew(Clone) OnCameraCrewPressed", "wait 0.3", "list ScreenManager/Dialogs",
			"tap LiquorAdConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.3", "list ScreenManager/Dialogs", "list HudManager/TopHud/LiquorsBar",
			"tap BasicDialog(Clone) HandleCloseButtonPress", "wait 2",
			"tap LiquorAdCameraCrew(Clone) OnCameraCrewPressed", "wait 0.3", "tap LiquorAdConfirmDialog(Clone) HandleWatchButtonPressed", "wait 0.3",
			"list ScreenManager/Dialogs", "list HudManager/TopHud/LiquorsBar", "list ScreenManager/MapScreen/BusinessList");

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_liquorAmountText [TextMeshProUGUI] text=\"x5\"", output);
		Assert.Contains("_title [TextMeshProUGUI] text=\"Video error\"", output);
		// \s+ spans the line break between the bar and its Amount child. The two listings show the
		// count before and after the reward.
		string[] liquors = Regex.Matches(output, "LiquorsBar \\[LiquorsBar\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"([0-9]+)\"").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "0", "5" }, liquors);
		Assert.Contains("LiquorAdSuccessfulDialog(Clone)", output);
		// After the reward, the crew is gone from the last map listing.
		Assert.DoesNotContain("LiquorAdCameraCrew", output.Substring(output.LastIndexOf("> list ScreenManager/MapScreen")));
		string saved = Save(save);
		Assert.Contains("\"liquors\":5.0", saved.Replace(" ", ""));
		// The crew comes back after the interval of the ad settings (10 minutes).
		AssertNear(DateTime.Now.AddMinutes(10), SavedTime(saved, "liquorAdAvailableTime"));

		// Started again before the interval is over, the crew comes back once it is.
		PlayerRun.ChangeSave(save, userData => userData.SetProperty(DateTime.Now.AddSeconds(8), "liquorAdAvailableTime"));
		// Availability is 8 s ahead, so the crew must be missing from the listing before the 10 s
		// wait and present after it.
		string again = PlayerRun.Run(save, "game", "list ScreenManager/MapScreen/BusinessList", "wait 10", "list ScreenManager/MapScreen/BusinessList", "quit");
		Assert.DoesNotContain("LiquorAdCameraCrew", again.Substring(0, again.LastIndexOf("> list ScreenManager/MapScreen")));
		Assert.Contains("LiquorAdCameraCrew", again.Substring(again.LastIndexOf("> list ScreenManager/MapScreen")));
	}

	[Fact]
	public void TheOfferwallOpensAndItsHashCoinsComeBackAsACreditGivenOnce()
	{
		string save = PlayerRun.NewSaveFolder();
		// From the store's free hash coins, and from the upsell of a trunk the player has not the hash coins for.
		string first = Play(save, "tap StoreButton Press", "wait 0.3", "tap OfferwallHashCoinsCardDisplay(Clone) OnCardPressed", "wait 0.3",
			"list ScreenManager/Dialogs/OfferwallThanksDialog(Clone)", "tap OfferwallThanksDialog(Clone) HandleCloseButtonPress",
			"tap EpicTrunkCard(Clone) OnCardPressed", "wait 0.3", "tap ScreenManager/Dialogs/TrunkConfirmDialog(Clone)/_buyButton Press", "wait 0.3",
			"list ScreenManager/Dialogs/HashcoinUpsellDialog(Clone)", "tap HashcoinUpsellDialog(Clone) OnFreeHashcoinsButtonPressed");
		// The server holds the offer's credit for the player: it comes with the answer to the load at the next start.
		string second = RunWithCredit(save, "offer-1", "wait 1", "list ScreenManager/Dialogs", "tap OfferwallCompleteDialog(Clone) HandleCloseButtonPress",
			"wait 0.3", "list HudManager/TopHud/HashCoinBar", "quit");
		// The same credit again (as a server sends what it still holds) is not given twice.
		string third = RunWithCredit(save, "offer-1", "wait 1", "list ScreenManager/Dialogs", "list HudManager/TopHud/HashCoinBar", "quit");

		// The offerwall is opened twice: once from the store's card, once from the upsell.
		Assert.Equal(2, Regex.Matches(first, "\\[Trialpay\\] Offerwall opened for event 'offerwall'").Count);
		Assert.Contains("_dialogText [TextMeshProUGUI] text=\"Not enough hash coins\"", first);
		Assert.Contains("_contentText [TextMeshProUGUI] text=\"Your hash coins will arrive soon.\"", first);
		Assert.Contains("_contentText [TextMeshProUGUI] text=\"You earned 25 hash coins!\"", second);
		Assert.Matches("HashCoinBar \\[HashCoinBar\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"25\"", second);
		// The second delivery of the same credit id adds nothing: no dialog shows, and the balance
		// stays 25.
		Assert.DoesNotContain("OfferwallCompleteDialog", third);
		Assert.Matches("HashCoinBar \\[HashCoinBar\\]\\s+Amount \\[TextMeshProUGUI\\] text=\"25\"", third);
	}

	// Runs the Player with a backend (of this test) that holds an offerwall credit of 25 hash coins for the player.
	static string RunWithCredit(string save, string creditId, params string[] commands)
	{
		BackendServer server = BackendServer.Start(0);
		// The finally block stops the server even when the run throws.
		try
		{
			// The credit is keyed to this machine's player id, so the game claims it when it loads
			// at start.
			server.GrantCredit(PlayerIDHelper.GetPlayerID(), creditId, "Offer complete", "trialPay", "{\"hashCoins\": 25.0}");
			return PlayerRun.RunWithServer(server, save, commands);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void NotificationsAreScheduledByNameAtTheTimesTheSettingsGive()
	{
		string save = PlayerRun.NewSaveFolder();
		// This run ends right after the intro, so only the notifications scheduled at the first
		// start appear.
		string output = PlayerRun.Run(save, "game", PlayerRun.PassIntro.Concat(new[] { "quit" }).ToArray());

		// The store's cards refresh every hour; the season pack runs 48 hours and reminds 24 hours before its end.
		AssertNear(DateTime.Now.AddHours(1), ScheduledAt(output, "New cards are in the store."));
		AssertNear(DateTime.Now.AddHours(24), ScheduledAt(output, "The season pack is still waiting for you."));
		AssertNear(DateTime.Now.AddHours(48), ScheduledAt(output, "Last chance: the season pack ends in an hour!"));
		string saved = Save(save);
		Assert.Contains("\"StoreCardsRefreshed\"", saved);
		Assert.Contains("\"SeasonOnePackReminder\"", saved);
	}

	[Fact]
	public void AnArmedQuoteShowsInTheShareDialog()
	{
		string output = PlayerRun.Run(PlayerRun.NewSaveFolder(), "game", "list ShareButton",
			"tap ServiceManager ArmShareQuote Julian \"Way she goes\"", "tap ServiceManager ArmShareQuote Ricky \"Worst case Ontario\"",
			"tap ShareButton OnPress", "wait 0.3", "list ScreenManager/Dialogs", "tap ServiceManager DisarmShare", "list ShareButton", "quit");

		// The button is absent before a quote is armed and again after disarming, hence two
		// listings report it missing.
		Assert.Equal(2, Regex.Matches(output, "no active object 'ShareButton'").Count);
		// The shown text comes from the second quote armed, which replaced the first.
		Assert.Contains("Text [Text] text=\"Worst case Ontario - Ricky, RalleTo Game\"", output);
	}

	[Fact]
	public void SettingsKeepTheTogglesAndLeadToHelpAndCreditsAndTheBackButtonToTheExitDialog()
	{
		string save = PlayerRun.NewSaveFolder();
		// Music is toggled once (off), sound twice (back on).
		string output = Play(save,
			"tap HudManager OnSettingsButtonPressed", "wait 0.3",
			"tap SettingsDialog(Clone) HandleMusicButtonPressed", "tap SettingsDialog(Clone) HandleSoundButtonPressed", "tap SettingsDialog(Clone) HandleSoundButtonPressed",
			"tap SettingsDialog(Clone) HandlePrivacyPolicyButtonPressed", "list ScreenManager/Dialogs",
			"tap SettingsDialog(Clone) HandleCreditsButtonPressed", "wait 0.3", "list ScreenManager/Dialogs/GameCreditsDialog(Clone)",
			"tap GameCreditsDialog(Clone) HandleCloseButtonPress", "wait 0.3",
			"tap SettingsDialog(Clone) HandleHelpButtonPressed", "wait 0.3",
			"tap HelpDialog(Clone) HandleSupportButtonPressed", "tap HelpDialog(Clone) HandleAdTrackingButtonPressed", "list ScreenManager/Dialogs/HelpDialog(Clone)");

		// The back button over a dialog does nothing; on the map it asks whether to leave, and "Yup" quits, saving the customer bought.
		string exit = PlayerRun.Run(save, "game", "tap HudManager OnSettingsButtonPressed", "wait 0.3", "key Escape", "wait 0.3",
			"tap SettingsDialog(Clone) HandleCloseButtonPress", "wait 0.3", "tap MapPanelItemA(Clone) UpgradeButtonTapped", "key Escape", "wait 0.3", "list ScreenManager/Effects",
			"tap ExitConfirmDialog(Clone) HandleExitConfirmPress", "list HudManager", "quit");

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("_contentText [TextMeshProUGUI] text=\"Do you really want to leave?\"", exit);
		// Escape over the settings dialog opens nothing; only the Escape on the map opens the exit
		// dialog, so it is listed once.
		Assert.Equal(1, Regex.Matches(exit, "ExitConfirmDialog\\(Clone\\) \\[").Count);
		// The confirm quits the Player before its next command, so that command is never echoed.
		Assert.DoesNotContain("> list HudManager", exit);
		Assert.Contains("_musicLabel [TextMeshProUGUI] text=\"Off\"", output);
		Assert.Contains("_soundLabel [TextMeshProUGUI] text=\"On\"", output);
		Assert.Contains("_userIDLabelText [TextMeshProUGUI] text=\"User ID: " + PlayerIDHelper.GetPlayerID() + "\"", output);
		Assert.Contains("[OpenURL] https://www.example.com/privacy", output);
		Assert.Contains("_developer [TextMeshProUGUI] text=\"Developer\"", output);
		Assert.Contains("[OpenURL] https://www.example.com/support?deviceModel=", output);
		Assert.Contains("_adTrackingLabel [TextMeshProUGUI] text=\"Opt in\"", output);
		string saved = Save(save).Replace(" ", "");
		Assert.Contains("\"musicOn\":false", saved);
		Assert.Contains("\"sfxOn\":true", saved);
		// The ad-tracking tap turns this flag on, and the label then reads "Opt in".
		Assert.Contains("\"limitAppEventUsage\":true", saved);
		// [^}]* keeps the match inside the car wash's object, whose level 2 comes from the upgrade
		// tap that the quit saved.
		Assert.Matches("\"dataName\":\"CarWash\",[^}]*\"level\":2,", saved);
	}

	[Fact]
	public void FourStarsAndUpGoToTheStoreFewerToFeedbackAndNoStarsToNothing()
	{
		string save = PlayerRun.NewSaveFolder();
		string[] openRating = { "tap HudManager OnSettingsButtonPressed", "wait 0.3", "tap SettingsDialog(Clone) HandleRateButtonPressed", "wait 0.3" };
		// The first rate press has no star chosen; then 3 stars, then 4 stars; the last opening is
		// closed instead and answered with "Never".
		string output = Play(save, openRating.Concat(new[] {
			"tap RateGameDialog(Clone) OnRateButtonPressed", "tap RateStars OnRateStarPressed RateStar3", "tap RateGameDialog(Clone) OnRateButtonPressed", "wait 0.3" })
			.Concat(openRating).Concat(new[] { "tap RateStars OnRateStarPressed RateStar4", "tap RateGameDialog(Clone) OnRateButtonPressed", "wait 0.3" })
			.Concat(openRating).Concat(new[] { "tap RateGameDialog(Clone) OnCloseButtonPressed", "wait 0.3", "list ScreenManager/Dialogs", "tap NeverButton Press" }).ToArray());

		Assert.DoesNotContain("Exception", output);
		string[] urls = Regex.Matches(output, "\\[OpenURL\\] (\\S+)").Select(m => m.Groups[1].Value).ToArray();
		// The press without a star opened nothing: 3 stars opened feedback, 4 stars the store, in
		// that order.
		Assert.Equal(new[] { "https://www.example.com/feedback", "https://play.google.com/store/apps" }, urls);
		Assert.Contains("Content [TextMeshProUGUI] text=\"We would love to hear what you think.\"", output);
		// "Never" turns the reminder off in the save.
		Assert.Contains("\"rateGameReminder\":false", Save(save).Replace(" ", ""));
	}
}
