using System.IO;
using UnityEngine;

// The tests' own data folder: assets in its Resources, loaded as the game loads them.
public static class TestResources
{
	// Writes each asset as Resources/<name>.asset.json in a new folder and points the engine's data and persistent paths at it.
	public static void Use(params (string name, string json)[] assets)
	{
		// A new folder on every call, so assets written for one test never turn up in another
		// test's Resources.
		string data = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(data, "Resources"));
		foreach (var asset in assets)
		{
			File.WriteAllText(Path.Combine(data, "Resources", asset.name + ".asset.json"), asset.json);
		}
		Application.SetPaths(data, null, Path.Combine(data, "persistent"));
	}
}
