using System;

namespace SoltaVex.Services.VideoAds
{
    /// <summary>
    /// A source of video ads: it is initialized, caches an ad (<see cref="OnAdReadyEvent"/>), plays it, and tells
    /// how the playback ended (<see cref="OnAdCompletedEvent"/>).
    /// </summary>
    public interface VideoAdProvider
    {
        event Action OnAdReadyEvent;

        event Action<CompletionStatus> OnAdCompletedEvent;

        string providerName { get; }

        string appId { get; }

        void Initialize();

        bool IsInitialized();

        bool IsAdReady();

        bool IsAdPlaying();

        void Play();
    }
}
