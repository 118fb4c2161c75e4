/*
 * Simulates a video ad provider with timed coroutines, and adds a subclass that carries a zone id
 * on top of the same behaviour. Initialize starts a two-second wait, then marks an ad ready and
 * raises OnAdReadyEvent. Play marks the ad playing, and four seconds later it clears that flag and
 * raises OnAdCompletedEvent with full playback.
 */
using System;
using System.Collections;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;

namespace SoltaVex.Services.VideoAds
{
    public class DefaultAdsProvider : VideoAdProvider
    {
        private bool _isInitialized = false;
        private bool _isAdReady = false;
        private bool _isAdPlaying = false;

        /// <summary>
        /// The public event accessors forward to these private events, so only this class can raise
        /// them.
        /// </summary>
        private event Action _onAdReadyEvent;
        public event Action OnAdReadyEvent
        {
            add { _onAdReadyEvent += value; }
            remove { _onAdReadyEvent -= value; }
        }

        private event Action<CompletionStatus> _onAdCompletedEvent;
        public event Action<CompletionStatus> OnAdCompletedEvent
        {
            add { _onAdCompletedEvent += value; }
            remove { _onAdCompletedEvent -= value; }
        }

        public string providerName { get { return "<defaultProvider>"; } }
        public string appId { get { return "<defaultAppId>"; } }

        public void Initialize()
        {
            _isInitialized = true;
            new Task(SimulateVideoCaching());
        }

        public bool IsInitialized()
        {
            return _isInitialized;
        }

        public bool IsAdReady()
        {
            return _isAdReady;
        }

        public bool IsAdPlaying()
        {
            return _isAdPlaying;
        }

        public void Play()
        {
            _isAdPlaying = true;
            new Task(SimulateVideoPlay());
        }

        private IEnumerator SimulateVideoCaching()
        {
            // WaitForSeconds uses Unity's scaled time, so while the time scale is zero the ad
            // never becomes ready.
            yield return new WaitForSeconds(2);
            _isAdReady = true;
            if(_onAdReadyEvent != null) _onAdReadyEvent();
        }

        private IEnumerator SimulateVideoPlay()
        {
            yield return new WaitForSeconds(4);
            // Readiness is left set after playback, so IsAdReady stays true for later plays.
            _isAdPlaying = false;

            if(_onAdCompletedEvent != null) _onAdCompletedEvent(CompletionStatus.FULL_PLAYBACK_COMPLETION);
        }
    }

    public class UnityAdsProvider : DefaultAdsProvider
    {
        private string _zoneId;
        public string zoneId { get { return _zoneId; } }

        public UnityAdsProvider(string zoneId = null)
        {
            _zoneId = zoneId;
        }
    }
}
