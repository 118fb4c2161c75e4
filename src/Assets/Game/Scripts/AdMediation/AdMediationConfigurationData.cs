using SoltaVex.Core;
using SoltaVex.Services.AdMediation;
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Ad Mediation")]
public class AdMediationConfigurationData : ScriptableObject
{
	[Serializable]
	private class AdPlacement
	{
		[SerializeField]
		private string _trigger = string.Empty;
		[SerializeField]
		private string _placementName = string.Empty;

		public string trigger { get { return _trigger; } }
		public string placementName { get { return _placementName; } }
	}

	[SerializeField]
	private bool _trackNetworkState;
	[SerializeField]
	private bool _validateIntegration;

	[SerializeField]
	[Header("Ad Placements")]
	private AdPlacement[] _adPlacements;

	[Header("Mediation Settings")]
	[SerializeField]
	private string _ironSourceIosAppKey = string.Empty;
	[SerializeField]
	private string _ironSourceAndroidAppKey = string.Empty;

	[Header("Ad Bonus Settings")]
	[SerializeField]
	private SerializableTimeSpan _maxBonusTime;
	[SerializeField]
	private SerializableTimeSpan _maxBonusDisplayOffset;
	[SerializeField]
	private SerializableTimeSpan _bonusIncrement;

	[Header("Liquor Video Ads")]
	[SerializeField]
	private SerializableTimeSpan _liquorVideoAdInterval;
	[SerializeField]
	private SerializableTimeSpan _liquorVideoAdRetryInterval;
	[SerializeField]
	private double _liquorVideoAdReward = 20.0d;
	[SerializeField]
	[Tooltip("Zero-based Season index")]
	private int _liquorVideoAdUnlockSeason = 3;

	private Func<string> _getUserIdentifier = null;

	public TimeSpan maxBonusTime { get { return (TimeSpan)_maxBonusTime; } }
	public TimeSpan maxBonusDisplayOffset { get { return (TimeSpan)_maxBonusDisplayOffset; } }
	public TimeSpan bonusIncrement { get { return (TimeSpan)_bonusIncrement; } }

	public double liquorVideoAdInterval { get { return _liquorVideoAdInterval.totalSeconds; } }
	public double liquorVideoAdRetryInterval { get { return _liquorVideoAdRetryInterval.totalSeconds; } }
	public double liquorVideoAdReward { get { return _liquorVideoAdReward; } }
	public int liquorVideoAdUnlockSeason { get { return _liquorVideoAdUnlockSeason; } }

	public string ironSourceAppKey
	{
		get
		{
#if UNITY_IOS
			return _ironSourceIosAppKey;
#else
			return _ironSourceAndroidAppKey;
#endif
		}
	}

	public string uniqueUserId { get { return _getUserIdentifier == null ? IronSource.Agent.getAdvertiserId() : _getUserIdentifier(); } }

	public bool trackNetworkState { get { return _trackNetworkState; } }
	public bool validateIntegration { get { return _validateIntegration; } }

	public void SetUserIdentifierDelegate(Func<string> getUserIdentifierDelegate)
	{
		_getUserIdentifier = getUserIdentifierDelegate;
	}

	public string GetAdPlacementName(string trigger)
	{
		foreach (AdPlacement ap in _adPlacements)
		{
			if (ap.trigger == trigger)
			{
				return ap.placementName;
			}
		}
		return string.Empty;
	}
}
