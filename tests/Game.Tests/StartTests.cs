using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	[Fact]
	public void AFreshGameShowsTheMapWithTheSeasonsBusinessesAndTheStartingCash()
	{
		string output = PlayerRun.Run(PlayerRun.NewSaveFolder(), "game",
			PlayerRun.PassIntro.Concat(new[] { "list ScreenManager/MapScreen/BusinessList/Businesses", "list HudManager/TopHud/CashBar", "quit" }).ToArray());

		Assert.DoesNotContain("Exception", output);
		Assert.Contains("MapPanelItemA(Clone) [MapPanelItem]", output);
		Assert.Contains("MapPanelItemB(Clone) [MapPanelItem]", output);
		Assert.Contains("Amount [TextMeshProUGUI] text=\"50 ", output);
	}

	[Fact]
	public void ASecondStartLoadsTheSaveOfTheFirst()
	{
		string save = PlayerRun.NewSaveFolder();
		PlayerRun.Run(save, "game", PlayerRun.PassIntro.Concat(new[] { "wait 5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 1", "quit" }).ToArray());
		string first = File.ReadAllText(Path.Combine(save, "localDataStore.json"));

		string output = PlayerRun.Run(save, "game", "list HudManager/TopHud/CashBar", "list IntroSequence", "quit");

		Assert.Contains("\"cash\":", first);
		Assert.DoesNotContain("Amount [TextMeshProUGUI] text=\"50 ", output);
		Assert.Matches("Amount \\[TextMeshProUGUI\\] text=\"[0-9]+ ", output);
		Assert.DoesNotContain("NextButton", output);
	}

	[Fact]
	public void TheSimulatorCompletesARunAndWritesBothReports()
	{
		string folder = PlayerRun.NewSaveFolder();
		PlayerRun.Run(folder, "simulator \"" + folder + "\" 7 2");

		string run = Directory.GetDirectories(folder, "SimulationRun_*").Single();
		string[] rows = File.ReadAllLines(Directory.GetFiles(run, "Run_*.csv").First());
		string[] report = File.ReadAllLines(Path.Combine(run, "HighLevelReport.csv"));
		Assert.True(rows.Length > 10);
		Assert.Contains(report, line => line.StartsWith("Mean"));
		Assert.Contains(report, line => line.StartsWith("Median"));
	}
}
