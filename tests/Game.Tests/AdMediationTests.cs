using System.Collections.Generic;
using System.IO;
using SoltaVex;
using UnityEngine;
using Xunit;

public class AdMediationTests
{
	class RecordingListener : IRewardedVideoListener
	{
		public readonly List<string> calls = new List<string>();
		public void OnVideoOpened() => calls.Add("opened");
		public void OnVideoClosed() => calls.Add("closed");
		public void OnVideoRewardComplete(string rewardName, int rewardAmount) => calls.Add("reward " + rewardName + " x" + rewardAmount);
		public void OnVideoRewardFailed(IronSourceError error) => calls.Add("failed");
	}

	[Fact]
	public void RewardedVideoRewardsItsListenerBeforeClosing()
	{
		EngineLoop.Reset();
		Application.SetPaths(null, null, Directory.CreateTempSubdirectory().FullName);
		var settings = ScriptableObject.CreateInstance<AdMediationConfigurationData>();
		typeof(DataManager).GetProperty("adMediationConfigurationData").SetValue(DataManager.instance, settings);
		new GameObject("ServiceManager").AddComponent<AdMediation>();
		AdMediation.instance.Initialize();
		Assert.True(EngineLoop.RunUntil(() => AdMediation.instance.isAdAvailable, 2));

		var listener = new RecordingListener();
		AdMediation.instance.AddVideoRewardListener(listener);
		AdMediation.instance.ShowRewardedVideoAd("Multiplier");
		Assert.True(EngineLoop.RunUntil(() => listener.calls.Contains("closed"), 2));

		Assert.Equal(new[] { "opened", "reward Virtual Item x1", "closed" }, listener.calls);
	}
}
