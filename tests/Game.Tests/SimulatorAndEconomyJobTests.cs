using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of the simulator, localization and the CSV tools (the simulator's reports are also in StartTests.TheSimulatorCompletesARunAndWritesBothReports).
[Collection("Engine")]
public class SimulatorAndEconomyJobTests
{
	// The checkout's folder (the one holding Game.slnx) above the test's binaries.
	static string Checkout()
	{
		string folder = AppContext.BaseDirectory;
		// The binaries must sit somewhere below the checkout, because this walk has no other stop.
		while (!File.Exists(Path.Combine(folder, "Game.slnx")))
		{
			// BaseDirectory ends with a separator, and GetDirectoryName of "a/b/" is only "a/b",
			// so the trim is what makes each step climb one folder.
			folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
		}
		return folder;
	}

	// Runs the simulator with the seed until it ends by itself; gives its run's report, its high-level report and what it printed.
	static string[] Simulate(int seed)
	{
		string folder = PlayerRun.NewSaveFolder();
		string output = PlayerRun.Run(folder, "simulator \"" + folder + "\" " + seed);
		string run = Directory.GetDirectories(folder, "SimulationRun_*").Single();
		return new[] { File.ReadAllText(Path.Combine(run, "Run_001.csv")), File.ReadAllText(Path.Combine(run, "HighLevelReport.csv")), output };
	}

	[Fact]
	public void TheSimulatorPlaysEverySeasonToTheGamesEndAndItsSeedRepeatsTheRun()
	{
		string[] first = Simulate(5);

		// Both seasons' six goals are claimed (the second with its gold trunk bought for hash coins), then the game is complete.
		Assert.Contains("purchased trunk Gold Trunk from store", first[0]);
		Assert.Contains("CLAIMED GOAL S2-G6", first[0]);
		Assert.Contains("season 2 completion reward", first[0]);
		Assert.Contains("GAME COMPLETED", first[0]);
		// The first line is the header, so this checks the first run's row.
		Assert.StartsWith("Run1,2,7,", first[1].Split('\n')[1]);

		// The same seed plays the same run, whatever the machine's speed; another seed opens other trunk contents.
		Assert.Equal(first.Take(2), Simulate(5).Take(2));
		string[] other = Simulate(6);
		Assert.NotEqual(first[0], other[0]);
		// Each random card in a trunk is drawn: no card weighs less than nothing, however far its level stands above the others'.
		Assert.DoesNotContain("Dieroll was not matched", first[2] + other[2]);
	}

	// A private serialized field as the data sets it (declared on the object's class or a base class).
	static FieldInfo Field(object target, string name)
	{
		// The name must be declared somewhere on the class chain. DeclaredOnly finds a base
		// class's private field only on that class's own step.
		for (Type type = target.GetType(); ; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				return field;
			}
		}
	}

	static EconomyEquation Equation(string name, string source, params EconomyVariable[] referenced)
	{
		EconomyEquation equation = EconomyEquation.Create(name);
		equation.equation.currentEquationSource = source;
		((List<EconomyVariable>)Field(equation, "_referencedEconomyVariables").GetValue(equation)).AddRange(referenced);
		return equation;
	}

	static EconomyModifier Modifier(string name, string source, EconomyVariable target, EconomyModifierPriority priority)
	{
		EconomyModifier modifier = EconomyModifier.Create(name);
		// The transformation reads its own target, so the modifier's result feeds on the
		// variable's value before it.
		Field(modifier, "_transformationEquation").SetValue(modifier, Equation(name, source, target));
		modifier.target = target;
		modifier.priority = priority;
		return modifier;
	}

	[Fact]
	public void ModifiersApplyInTheirPrioritysOrderAndStopWhenRemovedAndABrokenEquationIsReportedOnce()
	{
		EngineLoop.Reset();
		// An economy of one variable and two priorities, bound by the economy service as at boot.
		Economy economy = ScriptableObject.CreateInstance<Economy>();
		EconomyModifierPriority first = EconomyModifierPriority.Create(economy), second = EconomyModifierPriority.Create(economy);
		((List<EconomyModifierPriority>)Field(economy, "_modifierPriorities").GetValue(economy)).AddRange(new[] { first, second });
		EconomyVariable payout = EconomyVariable.Create(economy, "payout", 10);
		((List<EconomyVariable>)Field(economy, "_auxVariables").GetValue(economy)).Add(payout);
		var services = new GameObject("ServiceManager");
		// Unity holds back Awake and OnEnable of a component on an inactive object. The economy is
		// therefore bound before the service first starts, when it is activated.
		services.SetActive(false);
		EconomyService economyService = services.AddComponent<EconomyService>();
		object economyReference = Field(economyService, "_economy").GetValue(economyService);
		Field(economyReference, "_asset").SetValue(economyReference, economy);
		services.SetActive(true);

		// Activated last, the first priority's modifier still works first: (10 * 2) + 3, not (10 + 3) * 2.
		EconomyModifier doubled = Modifier("Doubled", "payout * 2", payout, first), bonus = Modifier("Bonus", "payout + 3", payout, second);
		bonus.Activate();
		doubled.Activate();
		Assert.Equal(23, payout.Evaluate());
		doubled.Deactivate();
		// Only the bonus is left: 10 + 3.
		Assert.Equal(13, payout.Evaluate());
		bonus.Deactivate();
		Assert.Equal(10, payout.Evaluate());

		// An equation that cannot be evaluated gives 0, and its error reaches the log once, however often it happens.
		var controller = new GameObject("GameController").AddComponent<BaseGameController>();
		User user = new User();
		typeof(BaseGameController).GetProperty("user").SetValue(controller, user);
		var errors = new List<string>();
		LogCallback onLog = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
		Application.logMessageReceived += onLog;
		try
		{
			EconomyEquation broken = Equation("Broken", "payout * missing", payout);
			MethodInfo processErrors = typeof(User).GetMethod("ProcessPendingErrors", BindingFlags.Instance | BindingFlags.NonPublic);
			// Each evaluation's error is processed before the next one, so the log sees three
			// failures and still keeps one message.
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(0, broken.Evaluate());
				processErrors.Invoke(user, null);
			}
			Assert.Single(errors, error => error.StartsWith("EconomyEquation.EvaluateWorking: Broken --> ") && error.Contains("missing"));
		}
		finally
		{
			Application.logMessageReceived -= onLog;
			// The static instance is cleared so that later tests in the collection do not find
			// this economy.
			typeof(EconomyService).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			EngineLoop.Reset();
		}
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
