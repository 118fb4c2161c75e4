using System;
using System.Collections.Generic;
using SoltaVex;
using UnityEngine;

/// <summary>
/// Rewarded video ads through the IronSource mediation SDK, set up from the game's
/// <see cref="AdMediationConfigurationData"/>. It follows the SDK's ad availability and hands the SDK's video
/// events on to the listeners that asked to hear them (<see cref="AddVideoRewardListener"/>).
/// </summary>
public class AdMediation : ServiceBase
{
	#region Properties
	/// <summary>
	/// The instance is looked up in the scene on first use and then cached. This gives null while
	/// none exists.
	/// </summary>
	public static AdMediation instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType<AdMediation>();
			return _instance;
		}
	}

	public bool isInitialized { get { return _isInitialized; } }

	/// <summary>
	/// True when a rewarded video can be shown now.
	/// </summary>
	public bool isAdAvailable { get { return _isInitialized && _isAdAvailable; } }

	/// <summary>
	/// Raised with the new availability whenever a rewarded video becomes available or stops being so.
	/// </summary>
	public event Action<bool> onVideoAvailabilityChanged;
	#endregion

	#region Initialization/Destruction
	public override void Initialize()
	{
		AdMediationConfigurationData settings = DataManager.instance.adMediationConfigurationData;

		// The handlers are attached before init, so availability changes raised once the SDK
		// starts are not missed.
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += HandleVideoAvailabilityChanged;
		IronSourceEvents.onRewardedVideoAdOpenedEvent += HandleVideoOpened;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += HandleVideoRewarded;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += HandleVideoShowFailed;
		IronSourceEvents.onRewardedVideoAdClosedEvent += HandleVideoClosed;

		IronSource.Agent.shouldTrackNetworkState(settings.trackNetworkState);
		IronSource.Agent.setUserId(settings.uniqueUserId);
		IronSource.Agent.init(settings.ironSourceAppKey);

		if (settings.validateIntegration)
		{
			IronSource.Agent.validateIntegration();
		}

		_isInitialized = true;
		// Availability is read once here. After this, only HandleVideoAvailabilityChanged updates
		// it.
		_isAdAvailable = IronSource.Agent.isRewardedVideoAvailable();
	}

	protected override void OnDestroy()
	{
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= HandleVideoAvailabilityChanged;
		IronSourceEvents.onRewardedVideoAdOpenedEvent -= HandleVideoOpened;
		IronSourceEvents.onRewardedVideoAdRewardedEvent -= HandleVideoRewarded;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent -= HandleVideoShowFailed;
		IronSourceEvents.onRewardedVideoAdClosedEvent -= HandleVideoClosed;

		// Only the cached instance clears the static reference, so destroying a second copy leaves
		// the live one in place.
		if (_instance == this)
		{
			_instance = null;
		}
	}
	#endregion

	#region Public Methods
	public void AddVideoRewardListener(IRewardedVideoListener listener)
	{
		// Null and already-added listeners are ignored, so each listener hears each event once.
		if (listener != null && !_videoRewardListeners.Contains(listener))
		{
			_videoRewardListeners.Add(listener);
		}
	}

	/// <summary>
	/// Removing a listener that isn't in the list does nothing.
	/// </summary>
	public void RemoveVideoRewardListener(IRewardedVideoListener listener)
	{
		_videoRewardListeners.Remove(listener);
	}

	/// <summary>
	/// Shows a rewarded video, for the given placement of the ad settings or the default one. How it goes is
	/// told to the video reward listeners.
	/// </summary>
	public void ShowRewardedVideoAd(string placementName = null)
	{
		// Before Initialize, the request is dropped with a warning and no listener is told.
		if (!_isInitialized)
		{
			Debug.LogWarning("AdMediation: a rewarded video was asked for before the ads were initialized");
			return;
		}

		// A null or empty placement name shows the SDK's default placement.
		if (string.IsNullOrEmpty(placementName))
		{
			IronSource.Agent.showRewardedVideo();
		}
		else
		{
			IronSource.Agent.showRewardedVideo(placementName);
		}
	}
	#endregion

	#region Event Handlers
	private void HandleVideoAvailabilityChanged(bool available)
	{
		// The flag is stored before anyone is told, so isAdAvailable already returns the new value
		// inside their handlers.
		_isAdAvailable = available;

		if (onVideoAvailabilityChanged != null)
		{
			onVideoAvailabilityChanged(available);
		}
	}

	private void HandleVideoOpened()
	{
		// A copy of the list is walked, so a listener can add or remove listeners while it is
		// being told.
		foreach (IRewardedVideoListener listener in _videoRewardListeners.ToArray())
		{
			listener.OnVideoOpened();
		}
	}

	private void HandleVideoRewarded(IronSourcePlacement placement)
	{
		foreach (IRewardedVideoListener listener in _videoRewardListeners.ToArray())
		{
			listener.OnVideoRewardComplete(placement.getRewardName(), placement.getRewardAmount());
		}
	}

	private void HandleVideoShowFailed(IronSourceError error)
	{
		foreach (IRewardedVideoListener listener in _videoRewardListeners.ToArray())
		{
			listener.OnVideoRewardFailed(error);
		}
	}

	private void HandleVideoClosed()
	{
		foreach (IRewardedVideoListener listener in _videoRewardListeners.ToArray())
		{
			listener.OnVideoClosed();
		}
	}
	#endregion

	#region Member Variables
	private static AdMediation _instance;

	private List<IRewardedVideoListener> _videoRewardListeners = new List<IRewardedVideoListener>();

	private bool _isInitialized;
	private bool _isAdAvailable;
	#endregion
}
