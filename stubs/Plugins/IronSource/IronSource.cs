// Stand-in for the ironSource mediation SDK (global namespace): the agent that loads and shows rewarded videos; a video is available once loaded, plays to its end, and the next one loads a few seconds after it.
using System;
using System.Collections;
using UnityEngine;

public class IronSource
{
    public const string DefaultRewardedVideoPlacement = "DefaultRewardedVideo";
    private const string RewardName = "Virtual Item";
    private const int RewardAmount = 1;
    private const string AdvertiserIdKey = "IronSource.advertiserId";
    private const float ReloadSeconds = 2f;

    private static IronSource _agent;

    private string _appKey;
    private string _userId;
    private bool _trackNetworkState;
    private bool _initialized;
    private bool _videoLoaded;
    private bool _showingVideo;

    public static IronSource Agent
    {
        get
        {
            if (_agent == null)
            {
                _agent = new IronSource();
            }
            return _agent;
        }
    }

    /// <summary>Starts the SDK; the first rewarded video is loaded and reported available on a later frame.</summary>
    public void init(string appKey)
    {
        if (_initialized)
        {
            return;
        }

        _appKey = appKey;
        _initialized = true;
        Debug.Log("[IronSource] Initialized with app key " + appKey);
        PluginHost.Run(LoadRewardedVideo());
    }

    public void setUserId(string userId)
    {
        _userId = userId;
    }

    public void shouldTrackNetworkState(bool track)
    {
        _trackNetworkState = track;
    }

    public void validateIntegration()
    {
        Debug.LogFormat("[IronSource] Integration: app key '{0}', user id '{1}', network state tracking {2}, initialized {3}",
            _appKey, _userId, _trackNetworkState, _initialized);
    }

    public bool isRewardedVideoAvailable()
    {
        return _initialized && _videoLoaded && !_showingVideo;
    }

    public void showRewardedVideo()
    {
        showRewardedVideo(DefaultRewardedVideoPlacement);
    }

    /// <summary>Plays the loaded video: opened, started, ended, rewarded for the placement, closed; or reports a show failure.</summary>
    public void showRewardedVideo(string placementName)
    {
        PluginHost.Run(PlayRewardedVideo(string.IsNullOrEmpty(placementName) ? DefaultRewardedVideoPlacement : placementName));
    }

    /// <summary>The device's advertising id: made once and kept in the player preferences, as a device keeps its own.</summary>
    public string getAdvertiserId()
    {
        string id = PlayerPrefs.GetString(AdvertiserIdKey, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(AdvertiserIdKey, id);
        }
        return id;
    }

    private IEnumerator LoadRewardedVideo()
    {
        yield return null;

        _videoLoaded = true;
        IronSourceEvents.RaiseAvailabilityChanged(true);
    }

    private IEnumerator PlayRewardedVideo(string placementName)
    {
        yield return null;

        if (!isRewardedVideoAvailable())
        {
            IronSourceEvents.RaiseShowFailed(new IronSourceError(509, "Show Fail - No ads to show"));
            yield break;
        }

        _showingVideo = true;
        Debug.Log("[IronSource] Showing rewarded video for placement " + placementName);
        IronSourceEvents.RaiseOpened();
        IronSourceEvents.RaiseStarted();

        yield return null;

        IronSourceEvents.RaiseEnded();
        IronSourceEvents.RaiseRewarded(new IronSourcePlacement(placementName, RewardName, RewardAmount));
        _showingVideo = false;
        _videoLoaded = false;
        IronSourceEvents.RaiseAvailabilityChanged(false);
        IronSourceEvents.RaiseClosed();

        // The video shown is used up: the next one takes a while to load.
        yield return new WaitForSeconds(ReloadSeconds);
        _videoLoaded = true;
        IronSourceEvents.RaiseAvailabilityChanged(true);
    }
}
