using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The jobs of localization and the CSV tools (the simulator's own run is StartTests.TheSimulatorCompletesARunAndWritesBothReports).
public class SimulatorAndEconomyJobTests
{
	// The checkout's folder (the one holding Game.slnx) above the test's binaries.
	static string Checkout()
	{
		string folder = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(folder, "Game.slnx")))
		{
			folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
		}
		return folder;
	}

	[Fact]
	public void TheMapsTextsComeFromTheEnglishLibraryAndNoneShowsTheMissingMarker()
	{
		string output = PlayerRun.Run(PlayerRun.NewSaveFolder(), "game",
			PlayerRun.PassIntro.Concat(new[] { "list ScreenManager", "list HudManager", "quit" }).ToArray());

		// A goal's requirement (its data's key) and the season title (a UILocalizationSettings key), as english.asset gives them.
		Assert.Contains("_titleText [TextMeshProUGUI] text=\"Buy the Scrap Yard\"", output);
		Assert.Contains("_topGoalSeasonText [TextMeshProUGUI] text=\"Season 1\"", output);
		Assert.DoesNotContain("MISSING LOCALIZATION", output);
	}

	[Fact]
	public void TheBreakpointExampleImportsWithoutItsCommentRowAndExportsBackAsItWasRead()
	{
		string example = Path.Combine(Checkout(), "src", "Tools", "CSV", "Breakpoints.csv");

		List<BreakpointFromCSV> rows = CSVUtility.ImportFromCSV<BreakpointFromCSV>(example);

		// The row starting with # is a comment; a quoted value keeps its comma, and "" inside quotes is one quote.
		Assert.Equal(new[] { "10", "25", "10" }, rows.Select(r => r.level));
		Assert.Equal("Grand opening, part \"one\"", rows[0].name);
		Assert.Equal("CarWashTimerReduction * 2", rows[1].modifier_equation);
		Assert.Equal("ScrapYard", rows[2].business_name);

		string exported = Path.Combine(Directory.CreateTempSubdirectory("csv").FullName, "Breakpoints.csv");
		CSVUtility.ExportToCSVFile(exported, rows.Skip(1).ToList());
		string[] lines = File.ReadAllLines(example);
		Assert.Equal(new[] { lines[0], lines[3], lines[4] }, File.ReadAllLines(exported));
	}
}
