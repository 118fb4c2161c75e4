/*
 * Runs the game's backend and Mentor jobs against a loopback BackendServer. Most tests start the
 * Player as separate processes through PlayerRun, with settings that point its hosts at the server
 * (or at nothing, offline), and assert on what it printed; runs that share a save folder play the
 * same device again. The clock and Mentor tests instead run engine code in this process, so they
 * reset EngineLoop and clear cached static instances by reflection before and after, and register
 * their own services on a "ServiceManager" object. Every test stops its server in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Services;
using SoltaVex.Services.Mentor;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The jobs that talk to the backend and to Mentor, with the loopback server of the test as the game's server.
[Collection("Engine")]
public class ServerJobTests
{
	/// <summary>
	/// Collects the Car Wash's payout once the intro is passed, so the cash no longer shows a new
	/// game's 50.
	/// </summary>
	static readonly string[] CollectFirstPayout = { "wait 5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1" };

	/// <summary>
	/// The Player's tap command calls the named method, here ServiceManager's LinkDevice handler,
	/// which opens the link dialog.
	/// </summary>
	static readonly string[] OpenLinkDevice = { "tap ServiceManager LinkDevice", "wait 0.5" };
	/// <summary>
	/// Takes the old-device path to the code for another platform, which LinkAnotherPlatformDialog
	/// shows.
	/// </summary>
	static readonly string[] ShowLinkCode = { "tap LinkDeviceDialog(Clone) HandleOldDevicePressed", "wait 0.5", "tap LinkOldDeviceDialog(Clone) HandleAnotherPlatformPressed", "wait 0.5" };
	static readonly string[] ChooseNewDevice = { "tap LinkDeviceDialog(Clone) HandleNewDevicePressed", "wait 0.5" };

	/// <summary>
	/// Joins the parts in order, e.g. {"a"}, {"b", "c"} gives a, b, c.
	/// </summary>
	static string[] Commands(params string[][] parts)
	{
		return parts.SelectMany(part => part).ToArray();
	}

	// On the new device: types the code into the box and presses Link.
	static string[] EnterLinkCode(string code)
	{
		// Sets the box's text and calls the change handler with the same code, lists the Link
		// button to show whether it is enabled, then presses it and lists the dialog with the
		// answer.
		return new[] { "tap LinkNewDeviceDialog(Clone)/_input set_text " + code,
			"tap LinkNewDeviceDialog(Clone) HandleInputChanged " + code, "list LinkNewDeviceDialog(Clone)/_linkButton", "tap LinkNewDeviceDialog(Clone) HandleLinkButtonPressed", "wait 0.5", "list BasicDialog(Clone)" };
	}

	// Runs the Player on a device of its own (its Android ID) signed into a game-services account (none: not signed in).
	static string RunDevice(BackendServer server, string save, string androidId, string account, params string[] commands)
	{
		// ServerSettings builds a new dictionary each call, so these keys go to this run only; a
		// null ID or account is removed from the Player's environment by Run.
		Dictionary<string, string> settings = PlayerRun.ServerSettings(server);
		settings["UNITY_ANDROID_ID"] = androidId;
		settings["UNITY_GAME_SERVICES_ID"] = account;
		return PlayerRun.Run(save, "game", settings, commands);
	}

	static string Cash(string output)
	{
		// Takes the first CashBar amount printed (the digits before its space), or an empty string
		// if none was.
		return Regex.Match(output, "Amount \\[TextMeshProUGUI\\] text=\"([0-9]+) ").Groups[1].Value;
	}

	[Fact]
	public void ProgressAutosavedToTheBackendComesBackOnAnotherDeviceAndAnAlteredLocalSaveIsNotLoaded()
	{
		BackendServer server = BackendServer.Start(0);
		string firstDevice = PlayerRun.NewSaveFolder();
		try
		{
			// The autosave (every 30 s) saves to the backend as well as to the local file.
			string first = PlayerRun.RunWithServer(server, firstDevice, Commands(PlayerRun.PassIntro, CollectFirstPayout, new[] { "wait 31", "quit" }));
			// The log line proves an autosave ran within the 31 seconds.
			Assert.Contains("Saving UserData...", first);

			// An empty save folder on the same server: the progress loads remotely, the intro is
			// skipped, and the cash is not a new game's 50.
			string second = PlayerRun.RunWithServer(server, PlayerRun.NewSaveFolder(), "list HudManager/TopHud/CashBar", "list IntroSequence", "quit");
			Assert.Contains("Loading Remote", second);
			Assert.DoesNotContain("NextButton", second);
			Assert.DoesNotContain("Amount [TextMeshProUGUI] text=\"50 ", second);
			Assert.Matches("Amount \\[TextMeshProUGUI\\] text=\"[0-9.]+ ", second);
		}
		finally
		{
			// Stopped here because the next run is offline.
			server.Stop();
		}

		// Offline, with the cash in the local file raised by hand: the checksum fails and the game starts afresh.
		string file = Path.Combine(firstDevice, "localDataStore.json");
		string saved = File.ReadAllText(file);
		Assert.Matches("\"cash\":[0-9.]+", saved);
		// Every cash field in the file becomes 999999 while the file's checksum stays as saved.
		File.WriteAllText(file, Regex.Replace(saved, "\"cash\":[0-9.]+", "\"cash\":999999"));
		string altered = PlayerRun.RunWithServer(null, firstDevice, "wait 1.5", "list HudManager/TopHud/CashBar", "list IntroSequence", "quit");
		// The intro and the 50 cash of a new game show the altered file was not loaded, and with
		// no server there is nothing remote to load.
		Assert.Contains("NextButton", altered);
		Assert.Contains("Amount [TextMeshProUGUI] text=\"50 ", altered);
	}

	[Fact]
	public void ACreditTheBackendHoldsIsShownAndGivenOnceThoughTheBackendSendsItAgain()
	{
		BackendServer server = BackendServer.Start(0);
		string save = PlayerRun.NewSaveFolder();
		try
		{
			// The backend sends the credit with every answer until a save lists it as claimed; the quit saves only locally.
			// Items of a kind the game does not know are left out, and a credit of only such items is not shown.
			Assert.True(server.GrantCredit(PlayerIDHelper.GetPlayerID(), "apology-1", "Sorry for the downtime!", "support", "{\"cash\": 1000, \"liquor\": 7, \"gems\": 3}"));
			Assert.True(server.GrantCredit(PlayerIDHelper.GetPlayerID(), "gems-1", "Have some gems!", "support", "{\"gems\": 5}"));
			string first = PlayerRun.RunWithServer(server, save, Commands(PlayerRun.PassIntro, new[] { "list HudManager/TopHud/CashBar", "list CreditDialog(Clone)",
				"tap CreditDialog(Clone) HandleCloseButtonPress", "wait 1", "list HudManager/TopHud/CashBar", "list CreditDialog(Clone)" }, CollectFirstPayout, new[] { "quit" }));
			Assert.Contains("Message [TextMeshProUGUI] text=\"Sorry for the downtime!\"", first);
			// Only the cash and liquor items are shown; the gems are dropped.
			Assert.Contains("Text [TextMeshProUGUI] text=\"1000\"", first);
			Assert.Contains("Text [TextMeshProUGUI] text=\"7\"", first);
			Assert.DoesNotContain("Have some gems!", first);
			// Once closed, the dialog is gone, so listing it fails.
			Assert.Contains("no active object 'CreditDialog(Clone)'", first);
			var cash = Regex.Matches(first, "Amount \\[TextMeshProUGUI\\] text=\"([0-9]+) ").Select(m => int.Parse(m.Groups[1].Value)).ToList();
			// The two amounts are listed just before and after the close, so the credit adds
			// exactly 1000 cash.
			Assert.Equal(cash[0] + 1000, cash[1]);

			// Same save again: the credit the backend sends once more is known as claimed and not
			// shown.
			string second = PlayerRun.RunWithServer(server, save, "wait 1", "list CreditDialog(Clone)", "quit");
			Assert.Contains("Loading Remote", second);
			Assert.Contains("no active object 'CreditDialog(Clone)'", second);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void TheGameClockTakesTheServersTimeOnlyWhenTheDeviceIsMoreThanHalfAMinuteAhead()
	{
		EngineLoop.Reset();
		BackendServer server = BackendServer.Start(0);
		// The in-process backend configuration reads its root URI from this variable.
		Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", server.rootUri.ToString());
		var configuration = typeof(BackendServiceCallConfiguration).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static);
		// Clearing the cached configuration makes one built for another server unusable here, so
		// the next call uses this server.
		configuration.SetValue(null, null);
		// A new game's manager: the server data that earlier tests' calls left unhandled (their server times) is not this game's.
		typeof(BackendServiceCallManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		try
		{
			TimerService timerService = new GameObject("ServiceManager").AddComponent<TimerService>();
			var fields = new Dictionary<string, string> { { "playerId", "clock-test" } };
			BackendServiceCallError error;

			// The device is 20 s ahead, within the 30 s margin, so the game keeps the device's
			// time (within a second).
			server.clockOffset = TimeSpan.FromSeconds(-20);
			Assert.NotNull(BackendServiceCallManager.instance.CallSync("loadData", fields, out error));
			// Gives the engine loop time to handle the answer's server time.
			EngineLoop.RunFor(0.2);
			Assert.InRange((timerService.now - DateTime.Now).TotalSeconds, -1, 1);

			// Now the device is 600 s ahead, so the game clock moves back to 600 - 30 = 570 s
			// behind it.
			server.clockOffset = TimeSpan.FromMinutes(-10);
			Assert.NotNull(BackendServiceCallManager.instance.CallSync("loadData", fields, out error));
			EngineLoop.RunFor(0.2);
			// The server's time comes in whole seconds: up to a second less than ten minutes less thirty seconds.
			Assert.InRange((timerService.now - DateTime.Now).TotalSeconds, -572, -569);
		}
		finally
		{
			// Undoes the variable and the cached configuration, so later tests build their own.
			Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", null);
			configuration.SetValue(null, null);
			server.Stop();
			EngineLoop.Reset();
		}
	}

	[Fact]
	public void ACodeMadeOnOneDeviceLinksASecondAndADeviceOnTheSameAccountChoosesWhoseProgressToKeep()
	{
		BackendServer server = BackendServer.Start(0);
		try
		{
			// The old device's progress reaches the backend with the autosave; it then shows a code for a device on another platform.
			string old = RunDevice(server, PlayerRun.NewSaveFolder(), "device-a", "account-a", Commands(PlayerRun.PassIntro, CollectFirstPayout,
				new[] { "wait 31", "list HudManager/TopHud/CashBar" }, OpenLinkDevice, ShowLinkCode, new[] { "list LinkAnotherPlatformDialog(Clone)", "quit" }));
			// Read after the autosave, so this is the cash the backend holds.
			string cash = Cash(old);
			Assert.NotEqual("50", cash);
			// The code is eight capital letters or digits; an empty match means no code was shown.
			string code = Regex.Match(old, "_code \\[Text\\] text=\"([A-Z0-9]{8})\"").Groups[1].Value;
			Assert.NotEmpty(code);

			string newDevice = PlayerRun.NewSaveFolder();
			// Another account, so the new device links by code and is told to restart.
			string linked = RunDevice(server, newDevice, "device-b", "account-b", Commands(new[] { "wait 1.5" }, OpenLinkDevice, ChooseNewDevice, EnterLinkCode(code), new[] { "quit" }));
			Assert.Contains("_content [TextMeshProUGUI] text=\"You need to restart the game to use your new data\"", linked);
			string restarted = RunDevice(server, newDevice, "device-b", "account-b", "wait 1", "list HudManager/TopHud/CashBar", "quit");
			// After the restart the new device shows the old device's cash.
			Assert.Equal(cash, Cash(restarted));

			// A device signed into the old device's account is offered the choice; after the unlink the account offers no data.
			string sameAccount = PlayerRun.NewSaveFolder();
			// Same account as the old device, so the choice of data is offered; choosing the other
			// device's, then unlinking, leaves only the code box next time.
			string chosen = RunDevice(server, sameAccount, "device-c", "account-a", Commands(new[] { "wait 1.5" }, OpenLinkDevice, ChooseNewDevice,
				new[] { "list ChooseDataDialog(Clone)", "tap ChooseDataDialog(Clone) HandleOtherDevicePressed", "wait 0.5",
					"list BasicDialog(Clone)", "tap BasicDialog(Clone) HandleOkButtonPress", "tap ServiceManager UnlinkDevice", "wait 0.5", "list BasicDialog(Clone)", "tap BasicDialog(Clone) HandleOkButtonPress" },
				OpenLinkDevice, ChooseNewDevice, new[] { "list ChooseDataDialog(Clone)", "list LinkNewDeviceDialog(Clone)", "quit" }));
			Assert.Contains("_content [Text] text=\"Which game do you want to keep?\"", chosen);
			Assert.Contains("_content [TextMeshProUGUI] text=\"You need to restart the game to use your new data\"", chosen);
			Assert.Contains("_content [TextMeshProUGUI] text=\"Unlinked device\"", chosen);
			Assert.Contains("no active object 'ChooseDataDialog(Clone)'", chosen);
			Assert.Contains("_content [Text] text=\"Enter the code shown on your old device.\"", chosen);
			// The next run of this device shows the kept progress, the old device's cash.
			Assert.Equal(cash, Cash(RunDevice(server, sameAccount, "device-c", "account-a", "wait 1", "list HudManager/TopHud/CashBar", "quit")));
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void LinkingNeedsGameServicesAWholeCodeAndACodeThatHasNotExpired()
	{
		BackendServer server = BackendServer.Start(0);
		try
		{
			// No game-services account, so no code can be made.
			string unsigned = RunDevice(server, PlayerRun.NewSaveFolder(), "device-d", null, Commands(new[] { "wait 1.5" }, OpenLinkDevice, ShowLinkCode, new[] { "list BasicDialog(Clone)", "quit" }));
			Assert.Contains("_content [TextMeshProUGUI] text=\"Could not connect to Game Services\"", unsigned);

			// The code's dialog counts down to the expiry the backend gave; the backend refuses the code after it.
			server.linkCodeLifetime = TimeSpan.FromSeconds(3);
			string old = RunDevice(server, PlayerRun.NewSaveFolder(), "device-e", "account-e", Commands(new[] { "wait 1.5" }, OpenLinkDevice, ShowLinkCode,
				new[] { "list LinkAnotherPlatformDialog(Clone)", "wait 4", "list LinkCodeExpiredDialog(Clone)", "list LinkAnotherPlatformDialog(Clone)", "quit" }));
			string code = Regex.Match(old, "_code \\[Text\\] text=\"([A-Z0-9]{8})\"").Groups[1].Value;
			Assert.NotEmpty(code);
			Assert.Contains("_content [Text] text=\"The code has expired. Try again.\"", old);
			Assert.Contains("no active object 'LinkAnotherPlatformDialog(Clone)'", old);

			// A code typed short leaves the Link button off.
			string late = RunDevice(server, PlayerRun.NewSaveFolder(), "device-f", "account-f", Commands(new[] { "wait 1.5" }, OpenLinkDevice, ChooseNewDevice,
				new[] { "tap LinkNewDeviceDialog(Clone) HandleInputChanged " + code.Substring(1), "list LinkNewDeviceDialog(Clone)/_linkButton" }, EnterLinkCode(code), new[] { "quit" }));
			Assert.Contains("_linkButton [Button] interactable=false", late);
			Assert.Contains("_linkButton [Button] interactable=true", late);
			Assert.Contains("_title [TextMeshProUGUI] text=\"Error\"", late);
			Assert.Contains("_content [TextMeshProUGUI] text=\"The code is not valid\"", late);
		}
		finally
		{
			server.Stop();
		}
	}

	// A new game's Mentor signing with this secret, sending to the server; earlier tests' loggers and settings are not this game's.
	static void StartMentor(BackendServer server, string secret)
	{
		// Each Mentor test starts from a fresh engine loop and temporary folder, with Mentor's
		// instance cleared so Mentor.Instance sets up a new one.
		EngineLoop.Reset();
		string folder = Directory.CreateTempSubdirectory().FullName;
		Application.SetPaths(null, null, folder);
		MentorInstance.SetValue(null, null);
		// Mentor's hosts are sent to the loopback server.
		NetworkHostMap.Map("google.com", server.rootUri.Authority);
		NetworkHostMap.Map("mentor-stage.example", server.rootUri.Authority);
		// Game time runs 20 times faster so batches are sent within the waits below.
		Time.timeScale = 20f;
		var config = new MentorConfig { appId = "mentor-test", appSecret = secret, clientVersion = "1.2.0", platform = "android", isDevGame = true };
		// The event cache lives in the fresh folder, so no other run's cached events are sent.
		config.cachedEventsFilePath = Path.Combine(folder, "mentorCachedEvents.dat");
		Mentor.Instance.Setup(config, new MinimalMentorUser());
		Mentor.Instance.AddLogger<MentorLogger>();
	}

	// Nor is this game's Mentor the later tests'.
	static void StopMentor(BackendServer server)
	{
		// Undoes StartMentor: the instance, the host map and the loop are cleared and the server
		// stopped.
		MentorInstance.SetValue(null, null);
		server.Stop();
		NetworkHostMap.Clear();
		EngineLoop.Reset();
	}

	/// <summary>
	/// Mentor's private static instance, cleared by StartMentor and StopMentor.
	/// </summary>
	static readonly FieldInfo MentorInstance = typeof(Mentor).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);

	static List<IReadOnlyDictionary<string, string>> Events(BackendServer server, string name)
	{
		// Events of that name from every batch received, whether authenticated or not.
		return server.mentorBatches.SelectMany(batch => batch.events).Where(e => e["event"] == name).ToList();
	}

	[Fact]
	public void AnErrorTheGameLogsIsSentToMentorAsAnErrorEventAndAPlainLogIsNot()
	{
		BackendServer server = BackendServer.Start(0);
		server.AddMentorApp("mentor-test", "s3cret");
		StartMentor(server, "s3cret");
		ErrorReportingService service = new GameObject("ServiceManager").AddComponent<ErrorReportingService>();
		// Initialize hooks the service to the engine's log messages; the finally block unhooks it.
		service.Initialize();
		try
		{
			Debug.Log("The game was saved");
			Debug.LogError("The save could not be written");

			// Runs the engine until an error event reaches the server or the limit of 8 passes.
			Assert.True(EngineLoop.RunUntil(() => Events(server, "error").Count > 0, 8));
			Assert.All(server.mentorBatches, batch => Assert.True(batch.authenticated));
			Assert.Contains(Events(server, "error"), e => e["reason"] == "The save could not be written" && e["type"] == "Error" && e["source"] == "UnityLog");
			Assert.DoesNotContain(Events(server, "error"), e => e["reason"] == "The game was saved");
		}
		finally
		{
			// A delegate for the same service and method equals the one subscribed, so this
			// removes it from the static event and later tests' logs do not reach this service.
			typeof(Application).GetEvent("logMessageReceived").RemoveEventHandler(null, Delegate.CreateDelegate(typeof(LogCallback), service, "HandleLogMessageReceived"));
			StopMentor(server);
		}
	}

	[Fact]
	public void ABatchSignedWithAnotherSecretIsRefusedAndNotSentAgain()
	{
		BackendServer server = BackendServer.Start(0);
		// The server expects a different secret from the one the game signs with.
		server.AddMentorApp("mentor-test", "the server's secret");
		StartMentor(server, "s3cret");
		try
		{
			Mentor.Instance.SendEvent(new ELRIRAActionEvent("Open shop", "Map"));
			Assert.True(EngineLoop.RunUntil(() => server.mentorBatches.Count > 0, 8));
			Assert.False(server.mentorBatches[0].authenticated);

			// Now the secrets match.
			server.AddMentorApp("mentor-test", "s3cret");
			Mentor.Instance.SendEvent(new ELRIRAActionEvent("Close", "Back button"));
			Assert.True(EngineLoop.RunUntil(() => server.mentorBatches.Any(batch => batch.authenticated), 8));
			// Only "Close" arrives authenticated: the refused "Open shop" batch was not sent
			// again.
			Assert.Equal(new[] { "Close" }, server.mentorBatches.Where(batch => batch.authenticated).SelectMany(batch => batch.events).Where(e => e["event"] == "action").Select(e => e["name"]));
		}
		finally
		{
			StopMentor(server);
		}
	}

	[Fact]
	public void MentorEventsCachedWhileOfflineAreSentLaterInBatchesSignedWithTheAppSecret()
	{
		string save = PlayerRun.NewSaveFolder();
		// Nothing answers, so the events are cached in the save folder.
		string offline = PlayerRun.RunWithServer(null, save, Commands(PlayerRun.PassIntro, new[] { "wait 6", "quit" }));
		string cache = Path.Combine(save, "mentorCachedEvents.dat");
		Assert.True(File.Exists(cache));
		// No batch result was logged while offline.
		Assert.DoesNotContain("auth:", offline);
		long beforeSecondStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		BackendServer server = BackendServer.Start(0);
		try
		{
			// The Player's own app ID and secret, so its batches are authenticated.
			server.AddMentorApp(Player.Scenes.MentorAppId, Player.Scenes.MentorAppSecret);
			string online = PlayerRun.RunWithServer(server, save, "wait 7", "quit");

			Assert.Contains("Event: BatchEvent, auth: True, success: True", online);
			Assert.NotEmpty(server.mentorBatches);
			Assert.All(server.mentorBatches, batch => Assert.True(batch.authenticated));
			var events = server.mentorBatches.SelectMany(batch => batch.events).ToList();
			// An event stamped before the second start can only have come from the offline cache.
			Assert.Contains(events, e => long.Parse(e["timestamp"]) < beforeSecondStart);
			Assert.All(events, e => Assert.Equal(Player.Scenes.MentorAppId, e["appId"]));
		}
		finally
		{
			server.Stop();
		}

		// A cache that cannot be read is left aside: the game plays on.
		File.WriteAllText(cache, "not a cache");
		// The cache holds text that is not a cache, yet the game starts and shows its cash bar.
		string unreadable = PlayerRun.RunWithServer(null, save, "wait 2", "list HudManager/TopHud/CashBar", "quit");
		Assert.Contains("CashBar [CashBar]", unreadable);
	}
}
