/*
 * Boots the simulated game on a new temporary save folder, waits for the data manager to finish
 * initializing, then checks that each reference-typed property is loaded (collections holding at
 * least two items) and that every configured dialog reference resolved to an asset.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using SoltaVex;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DataLoadTests
{
	[Fact]
	public void EveryAssetTheGameLoadsAtBootIsFoundAndTyped()
	{
		EngineLoop.Reset();
		string folder = Directory.CreateTempSubdirectory("save").FullName;
		Application.SetPaths(null, null, folder);
		Player.Scenes.BuildSimulatorScene(folder, 1);
		try
		{
			Assert.True(EngineLoop.RunUntil(() => Singleton<DataManager>.instance.isInitialized, 60));
			DataManager data = Singleton<DataManager>.instance;

			// Value-type properties are skipped because they cannot be null.
			foreach (PropertyInfo property in typeof(DataManager).GetProperties().Where(p => !p.PropertyType.IsValueType))
			{
				object value = property.GetValue(data);
				Assert.True(value != null, property.Name + " was not loaded");
				if (value is IEnumerable list)
				{
					Assert.True(list.Cast<object>().Count() >= 2, property.Name + " holds fewer than two items");
				}
			}
			foreach (var dialog in data.coreConfigurationData.assetReferenceDialogs)
			{
				Assert.True(dialog.asset != null, dialog.path + " is not a prefab of the data");
			}
		}
		finally
		{
			// Resetting here, even after a failed assertion, keeps engine state from leaking into
			// other tests of the "Engine" collection.
			EngineLoop.Reset();
		}
	}
}
