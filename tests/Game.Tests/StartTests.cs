/*
 * Runs the game through PlayerRun with scripted command lists, then checks the printed scene
 * listings and the localDataStore.json written into each save folder. Tests that open the store's
 * free trunk share OpenFreeTrunk. The tests cover a fresh start, a second start that loads the
 * first start's save, and a simulator run that writes CSV reports.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
	/// <summary>
	/// The crowbar's pointer-down opens the crate, and the list shows the dialog before the three
	/// taps that follow it.
	/// </summary>
	static readonly string[] OpenFreeTrunk = { "tap StoreButton Press", "wait 0.3", "tap TimerTrunkCard(Clone) OnCardPressed", "wait 0.5",
		"tap CrateDialog(Clone)/_crowBarEventTrigger OnPointerDown pointer", "wait 0.5", "list CrateDialog(Clone)", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5",
		"tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5", "tap CrateDialog(Clone) HandleButtonTapped", "wait 0.5" };

	[Fact]
	public void AFreshGameShowsTheMapWithTheSeasonsBusinessesAndTheStartingCash()
	{
		// Two fresh starts, each opening the free trunk, their draws seeded from the clock as on a device.
		string[] saves = { PlayerRun.NewSaveFolder(), PlayerRun.NewSaveFolder() };
		// Both runs finish before any assertion, so the second run's output is used only to check
		// the CASH header.
		string[] outputs = saves.Select(save => PlayerRun.Run(save, "game", new Dictionary<string, string> { { "UNITY_RANDOM_SEED", null } },
			PlayerRun.PassIntro.Concat(new[] { "list ScreenManager/MapScreen/BusinessList/Businesses", "list HudManager/TopHud/CashBar" })
			.Concat(OpenFreeTrunk).Concat(new[] { "quit" }).ToArray())).ToArray();
		string output = outputs[0];

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("MapPanelItemA(Clone) [MapPanelItem]", output);
		Assert.Contains("MapPanelItemB(Clone) [MapPanelItem]", output);
		// The trailing space keeps a larger amount such as 500 from matching.
		Assert.Contains("Amount [TextMeshProUGUI] text=\"50 ", output);
		// The trunk's cash lands in each save, drawn anew: not the same amount twice.
		Assert.All(outputs, run => Assert.Contains("_cardHeader [TextMeshProUGUI] text=\"CASH\"", run));
		// The pattern takes digits, the point, E and + so a value written in exponent form is
		// captured whole. The invariant culture reads the point as a decimal separator on any
		// machine.
		string[] cash = saves.Select(save => Regex.Match(File.ReadAllText(Path.Combine(save, "localDataStore.json")), "\"cash\":([0-9.E+]+)").Groups[1].Value).ToArray();
		Assert.True(double.Parse(cash[0], CultureInfo.InvariantCulture) > 100);
		// The raw saved texts are compared, so the two draws must differ in the file itself.
		Assert.NotEqual(cash[0], cash[1]);
	}

	[Fact]
	public void ASecondStartLoadsTheSaveOfTheFirst()
	{
		string save = PlayerRun.NewSaveFolder();
		// The collect after five seconds makes the first start write cash into the save.
		PlayerRun.Run(save, "game", PlayerRun.PassIntro.Concat(new[] { "wait 5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", "quit" }).ToArray());
		string first = File.ReadAllText(Path.Combine(save, "localDataStore.json"));

		// PassIntro is left out because a loaded save does not show the intro, which the
		// NextButton check confirms.
		string output = PlayerRun.Run(save, "game", new[] { "list HudManager/TopHud/CashBar", "list IntroSequence" }.Concat(OpenFreeTrunk).Concat(new[] { "quit" }).ToArray());

		Assert.Contains("\"cash\":", first);
		// The notifications scheduled in either start (the free trunk's in the second) each keep an id of their own.
		string second = File.ReadAllText(Path.Combine(save, "localDataStore.json"));
		string[] ids = Regex.Matches(second, "\"notificationId\":\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();
		Assert.Contains("\"TimerTrunk\"", second);
		// Distinct keeps first-seen order, so [a, b, a] becomes [a, b] and fails the check:
		// equality holds only when no id repeats.
		Assert.Equal(ids.Distinct(), ids);
		Assert.DoesNotContain("Amount [TextMeshProUGUI] text=\"50 ", output);
		Assert.Matches("Amount \\[TextMeshProUGUI\\] text=\"[0-9]+ ", output);
		Assert.DoesNotContain("NextButton", output);

		// A plain dictionary in a list keeps its values through a save and a load.
		PlayerRun.ChangeSave(save, userData => userData.SetListProperty("plain", new List<Dictionary<string, object>> { new Dictionary<string, object> { { "amount", 5L } } }));
		// A separate ChangeSave makes this read happen after the first call's save and load.
		PlayerRun.ChangeSave(save, userData => Assert.Equal(5L, userData.GetListProperty<Dictionary<string, object>>("plain")[0]["amount"]));
	}

	[Fact]
	public void TheSimulatorCompletesARunAndWritesBothReports()
	{
		string folder = PlayerRun.NewSaveFolder();
		PlayerRun.Run(folder, "simulator \"" + folder + "\" 7 2");

		// Single fails if the simulator made no run folder or more than one.
		string run = Directory.GetDirectories(folder, "SimulationRun_*").Single();
		string[] rows = File.ReadAllLines(Directory.GetFiles(run, "Run_*.csv").First());
		string[] report = File.ReadAllLines(Path.Combine(run, "HighLevelReport.csv"));
		Assert.True(rows.Length > 10);
		Assert.Contains(report, line => line.StartsWith("Mean"));
		Assert.Contains(report, line => line.StartsWith("Median"));
	}
}
