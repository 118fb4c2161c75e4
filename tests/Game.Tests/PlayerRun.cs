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

	// The settings a run of the Player reads besides its save folder. A run has only those given it: tests run side by side,
	// and a game that a test boots in this process has its own.
	static readonly string[] Settings = { "BACKEND_ROOT_URI", "UNITY_HOST_MAP", "UNITY_ANDROID_ID", "UNITY_GAME_SERVICES_ID", "UNITY_RANDOM_SEED" };

	// Starts "Player <arguments>" with its saves in saveFolder, types the commands, and returns everything it printed.
	public static string Run(string saveFolder, string arguments, params string[] commands)
	{
		// No extra settings: the seed is 0 and every other listed setting is removed.
		return Run(saveFolder, arguments, new Dictionary<string, string>(), commands);
	}

	// The same with these settings (a null value leaves one out). Its random draws start from seed 0 (UNITY_RANDOM_SEED), so that
	// its crates, cards and trades are those the tests expect, unless the settings say otherwise (null: from the clock, as on a device).
	public static string Run(string saveFolder, string arguments, Dictionary<string, string> settings, params string[] commands)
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
		foreach (string setting in Settings)
		{
			// Removing these stops values from this test process's environment from leaking into
			// the Player.
			start.Environment.Remove(setting);
		}
		// The default seed is set before the caller's settings, so a caller can replace it, or
		// remove it with null.
		start.Environment["UNITY_RANDOM_SEED"] = "0";
		foreach (var setting in settings)
		{
			if (setting.Value == null)
			{
				start.Environment.Remove(setting.Key);
			}
			else
			{
				start.Environment[setting.Key] = setting.Value;
			}
		}
		var output = new StringBuilder();
		using (Process process = Process.Start(start))
		{
			// The output and error events arrive on different threads, and StringBuilder is not
			// thread-safe, so both lock it. At the end of a stream Data is null, which appends an
			// empty line.
			process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.ErrorDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			foreach (string command in commands)
			{
				process.StandardInput.WriteLine(command);
			}
			// Closing standard input tells the Player that there are no more commands.
			process.StandardInput.Close();
			// The limit is 180000 ms, three minutes. Kill(true) also ends any child processes.
			if (!process.WaitForExit(180000))
			{
				process.Kill(true);
				throw new TimeoutException("The Player did not end:\n" + output);
			}
			// The call without a timeout also waits until the redirected output has been fully
			// read, so nothing is missing from the result.
			process.WaitForExit();
		}
		return output.ToString();
	}

	// Runs the Player with its hosts pointed at the server (none: nothing answers).
	public static string RunWithServer(BackendServer server, string saveFolder, params string[] commands)
	{
		return Run(saveFolder, "game", ServerSettings(server), commands);
	}

	// The settings that point the Player's hosts at the server (none: nothing answers).
	public static Dictionary<string, string> ServerSettings(BackendServer server)
	{
		return new Dictionary<string, string>
		{
			{ "BACKEND_ROOT_URI", server == null ? "http://127.0.0.1:1/" : server.rootUri.ToString() },
			{ "UNITY_HOST_MAP", server == null ? null : string.Join(",", new[] { "google.com", "mentor-stage.example", "mentor.example" }.Select(host => host + "=" + server.rootUri.Authority)) },
		};
	}

	// Changes the player's data in a save, as if they had earned more or the clock had moved on; the game's own store signs it again.
	public static void ChangeSave(string saveFolder, Action<GSObject> changeUserData)
	{
		var store = new LocalStoreService(saveFolder);
		GSObject root = null;
		// root must be set by the time Load returns, or the next line throws.
		store.Load((data, error) => root = data);
		changeUserData((GSObject)((GSObject)root.data["user"]).data["userData"]);
		store.Save(root, error => { });
	}

	private static readonly object _startedSaveLock = new object();
	private static string _startedSave;
	private static DateTime _startedSaveTime;

	// A copy of a save played past the intro and the first-start tutorial, changed as a player's progress would have (the save signed again).
	public static string StartedSave(Action<GSObject> change)
	{
		// Tests run side by side, so the base save is played only once and then shared.
		lock (_startedSaveLock)
		{
			if (_startedSave == null)
			{
				string started = NewSaveFolder();
				Run(started, "game", PassIntro.Concat(new[] { "wait 2.5", "tap MapPanelItemA(Clone) CollectPayoutTapped", "wait 0.3", "quit" }).ToArray());
				_startedSaveTime = DateTime.Now;
				_startedSave = started;
			}
		}
		string save = NewSaveFolder();
		// _startedSave is set only after its run has ended, so the copy is taken from a finished
		// save.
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
			// DateTime.MinValue is kept as it is, so an unset time stays unset.
			return time == DateTime.MinValue ? time : time + age;
		}
		// The set compares by reference, so an object reached twice, or through a cycle, has its
		// times moved only once.
		if (value is GSObject gsObject && moved.Add(gsObject))
		{
			// ToList copies the keys, so values can be replaced during the loop.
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
