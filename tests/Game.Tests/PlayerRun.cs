using System;
using System.Diagnostics;
using System.IO;
using System.Text;

// Runs the Player (the program that hosts the game) as a player would: commands typed on its standard input.
public static class PlayerRun
{
	public static readonly string[] PassIntro = { "wait 1.5", "tap NextButton Press", "wait 1.5", "tap NextButton Press", "wait 0.5" };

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

	public static string NewSaveFolder()
	{
		return Directory.CreateTempSubdirectory("save").FullName;
	}
}
