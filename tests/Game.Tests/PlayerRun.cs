using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Services;
using SoltaVex.GenericStore;

// Runs the Player (the program that hosts the game) as a player would: commands typed on its standard input.
public static class PlayerRun
{
	public static readonly string[] PassIntro = { "wait 1.5", "tap NextButton Press", "wait 1.5", "tap NextButton Press", "wait 0.5" };

	// The seed the Player's random draws start from (UNITY_RANDOM_SEED), so that its crates, cards and trades are those the tests expect; null: from the clock, as on a device.
	public static string RandomSeed = "0";

	// Starts "Player <arguments>" with its saves in saveFolder, types the commands, and returns everything it printed.
	public static string Run(string saveFolder, string arguments, params string[] commands)
	{
		string player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
		var start = new ProcessStartInfo("dotnet", "\"" + player + "\" " + arguments)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment["UNITY_PERSISTENT_DATA_PATH"] = saveFolder;
		if (RandomSeed != null)
		{
			start.Environment["UNITY_RANDOM_SEED"] = RandomSeed;
		}
		var output = new StringBuilder();
		using (Process process = Process.Start(start))
		{
			process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			foreach (string command in commands)
			{
				process.StandardInput.WriteLine(command);
			}
			process.StandardInput.Close();
			if (!process.WaitForExit(180000))
			{
				process.Kill(true);
				throw new TimeoutException("The Player did not end:\n" + output);
			}
			process.WaitForExit();
		}
		return output.ToString();
	}

	// Runs the Player with its hosts pointed at the server (none: nothing answers).
	public static string RunWithServer(BackendServer server, string saveFolder, params string[] commands)
	{
		string root = server == null ? "http://127.0.0.1:1/" : server.rootUri.ToString();
		string hosts = server == null ? null : string.Join(",", new[] { "google.com", "mentor-stage.example", "mentor.example" }.Select(host => host + "=" + server.rootUri.Authority));
		Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", root);
		Environment.SetEnvironmentVariable("UNITY_HOST_MAP", hosts);
		try
		{
			return Run(saveFolder, "game", commands);
		}
		finally
		{
			Environment.SetEnvironmentVariable("BACKEND_ROOT_URI", null);
			Environment.SetEnvironmentVariable("UNITY_HOST_MAP", null);
		}
	}

	// Changes the player's data in a save, as if they had earned more or the clock had moved on; the game's own store signs it again.
	public static void ChangeSave(string saveFolder, Action<GSObject> changeUserData)
	{
		var store = new LocalStoreService(saveFolder);
		GSObject root = null;
		store.Load((data, error) => root = data);
		changeUserData((GSObject)((GSObject)root.data["user"]).data["userData"]);
		store.Save(root, error => { });
	}

	private static string _startedSave;
	private static DateTime _startedSaveTime;

	// A copy of a save played past the intro and the first-start tutorial, changed as a player's progress would have (the save signed again).
	public static string StartedSave(Action<GSObject> change)
	{
		if (_startedSave == null)
		{
			_startedSave = NewSaveFolder();
			Run(_startedSave, "game", PassIntro.Concat(new[] { "wait 2.5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.3", "quit" }).ToArray());
			_startedSaveTime = DateTime.Now;
		}
		string save = NewSaveFolder();
		File.Copy(Path.Combine(_startedSave, "localDataStore.json"), Path.Combine(save, "localDataStore.json"));
		// The copy starts as if saved just now: its times move on by its age, so that a boss or a trade due minutes after the save is not yet there.
		TimeSpan age = DateTime.Now - _startedSaveTime;
		ChangeSave(save, userData =>
		{
			MoveTimes(userData, age, new HashSet<object>(ReferenceEqualityComparer.Instance));
			change(userData);
		});
		return save;
	}

	private static object MoveTimes(object value, TimeSpan age, HashSet<object> moved)
	{
		if (value is DateTime time)
		{
			return time == DateTime.MinValue ? time : time + age;
		}
		if (value is GSObject gsObject && moved.Add(gsObject))
		{
			foreach (string key in gsObject.data.Keys.ToList())
			{
				gsObject.data[key] = MoveTimes(gsObject.data[key], age, moved);
			}
		}
		else if (value is IList list && moved.Add(list))
		{
			for (int i = 0; i < list.Count; i++)
			{
				list[i] = MoveTimes(list[i], age, moved);
			}
		}
		return value;
	}

	public static string NewSaveFolder()
	{
		return Directory.CreateTempSubdirectory("save").FullName;
	}
}
