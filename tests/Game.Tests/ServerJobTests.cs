using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Services;
using UnityEngine;
using Xunit;

// The jobs that talk to the backend and to Mentor, with the loopback server of the test as the game's server.
public class ServerJobTests
{
	static readonly string[] CollectFirstPayout = { "wait 5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1" };

	static string[] Commands(params string[][] parts)
	{
		return parts.SelectMany(part => part).ToArray();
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
			Assert.Contains("Saving UserData...", first);

			string second = PlayerRun.RunWithServer(server, PlayerRun.NewSaveFolder(), "list HudManager/TopHud/CashBar", "list IntroSequence", "quit");
			Assert.Contains("Loading Remote", second);
			Assert.DoesNotContain("NextButton", second);
			Assert.DoesNotContain("Amount [TextMeshProUGUI] text=\"50 ", second);
			Assert.Matches("Amount \\[TextMeshProUGUI\\] text=\"[0-9.]+ ", second);
		}
		finally
		{
			server.Stop();
		}

		// Offline, with the cash in the local file raised by hand: the checksum fails and the game starts afresh.
		string file = Path.Combine(firstDevice, "localDataStore.json");
		string saved = File.ReadAllText(file);
		Assert.Matches("\"cash\":[0-9.]+", saved);
		File.WriteAllText(file, Regex.Replace(saved, "\"cash\":[0-9.]+", "\"cash\":999999"));
		string altered = PlayerRun.RunWithServer(null, firstDevice, "wait 1.5", "list HudManager/TopHud/CashBar", "list IntroSequence", "quit");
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
			Assert.True(server.GrantCredit(PlayerIDHelper.GetPlayerID(), "apology-1", "Sorry for the downtime!", "support", "{\"cash\": 1000}"));
			string first = PlayerRun.RunWithServer(server, save, Commands(PlayerRun.PassIntro, new[] { "list HudManager/TopHud/CashBar", "list CreditDialog(Clone)",
				"tap CreditDialog(Clone) HandleCloseButtonPress", "wait 1", "list HudManager/TopHud/CashBar" }, CollectFirstPayout, new[] { "quit" }));
			Assert.Contains("Message [TextMeshProUGUI] text=\"Sorry for the downtime!\"", first);
			Assert.Contains("Text [TextMeshProUGUI] text=\"1000\"", first);
			var cash = Regex.Matches(first, "Amount \\[TextMeshProUGUI\\] text=\"([0-9]+) ").Select(m => int.Parse(m.Groups[1].Value)).ToList();
			Assert.Equal(cash[0] + 1000, cash[1]);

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
		Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", server.rootUri.ToString());
		var configuration = typeof(BackendServiceCallConfiguration).GetField("_main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		configuration.SetValue(null, null);
		// A new game's manager: the server data that earlier tests' calls left unhandled (their server times) is not this game's.
		typeof(BackendServiceCallManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		try
		{
			TimerService timerService = new GameObject("ServiceManager").AddComponent<TimerService>();
			var fields = new System.Collections.Generic.Dictionary<string, string> { { "playerId", "clock-test" } };
			BackendServiceCallError error;

			server.clockOffset = TimeSpan.FromSeconds(-20);
			Assert.NotNull(BackendServiceCallManager.instance.CallSync("loadData", fields, out error));
			EngineLoop.RunFor(0.2);
			Assert.InRange((timerService.now - DateTime.Now).TotalSeconds, -1, 1);

			server.clockOffset = TimeSpan.FromMinutes(-10);
			Assert.NotNull(BackendServiceCallManager.instance.CallSync("loadData", fields, out error));
			EngineLoop.RunFor(0.2);
			Assert.InRange((timerService.now - DateTime.Now).TotalSeconds, -571, -569);
		}
		finally
		{
			Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", null);
			configuration.SetValue(null, null);
			server.Stop();
			EngineLoop.Reset();
		}
	}

	[Fact]
	public void MentorEventsCachedWhileOfflineAreSentLaterInBatchesSignedWithTheAppSecret()
	{
		string save = PlayerRun.NewSaveFolder();
		string offline = PlayerRun.RunWithServer(null, save, Commands(PlayerRun.PassIntro, new[] { "wait 6", "quit" }));
		string cache = Path.Combine(save, "mentorCachedEvents.dat");
		Assert.True(File.Exists(cache));
		Assert.DoesNotContain("auth:", offline);
		long beforeSecondStart = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		BackendServer server = BackendServer.Start(0);
		try
		{
			server.AddMentorApp(Player.Scenes.MentorAppId, Player.Scenes.MentorAppSecret);
			string online = PlayerRun.RunWithServer(server, save, "wait 7", "quit");

			Assert.Contains("Event: BatchEvent, auth: True, success: True", online);
			Assert.NotEmpty(server.mentorBatches);
			Assert.All(server.mentorBatches, batch => Assert.True(batch.authenticated));
			var events = server.mentorBatches.SelectMany(batch => batch.events).ToList();
			Assert.Contains(events, e => long.Parse(e["timestamp"]) < beforeSecondStart);
			Assert.All(events, e => Assert.Equal(Player.Scenes.MentorAppId, e["appId"]));
		}
		finally
		{
			server.Stop();
		}
	}
}
