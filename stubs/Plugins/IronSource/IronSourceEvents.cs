// Stand-in for the ironSource mediation SDK (global namespace): the rewarded-video events the SDK raises on the main thread.
using System;

public static class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    /// <summary>
    /// Raised directly by the stub IronSource agent's coroutines in the same call, where the
    /// ironSource plugin raises these events from callbacks its native layer sends.
    /// </summary>
    internal static void RaiseAvailabilityChanged(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseOpened()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
    }

    internal static void RaiseStarted()
    {
        onRewardedVideoAdStartedEvent?.Invoke();
    }

    internal static void RaiseEnded()
    {
        onRewardedVideoAdEndedEvent?.Invoke();
    }

    internal static void RaiseRewarded(IronSourcePlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
    }

    internal static void RaiseClosed()
    {
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void RaiseShowFailed(IronSourceError error)
    {
        onRewardedVideoAdShowFailedEvent?.Invoke(error);
    }
}
