// Stand-in for the Trialpay offerwall SDK (global namespace): the app's registration (app id, user sid) and its delegates.
using UnityEngine;

public static class Trialpay
{
    private static string _appId;
    private static string _sid;
    private static MonoBehaviour _rewardsDelegate;
    private static ITrialpayEventsDelegate _eventsDelegate;

    internal static ITrialpayEventsDelegate eventsDelegate { get { return _eventsDelegate; } }

    /// <summary>Offers can be shown once the app id and the user's sid are known.</summary>
    internal static bool isReady { get { return !string.IsNullOrEmpty(_appId) && !string.IsNullOrEmpty(_sid); } }

    internal static string sid { get { return _sid; } }

    public static void InitApp(string appId)
    {
        _appId = appId;
        Debug.Log("[Trialpay] App initialized: " + appId);
        TrialpayEvent.RefreshAll();
    }

    public static void SetSid(string sid)
    {
        _sid = sid;
        TrialpayEvent.RefreshAll();
    }

    /// <summary>
    /// The object told of rewards. Offerwall rewards are credited by the game's server (they come back as
    /// credits), so no reward message is sent from the device side.
    /// </summary>
    public static void SetRewardsDelegate(MonoBehaviour rewardsDelegate)
    {
        _rewardsDelegate = rewardsDelegate;
    }

    public static void SetEventsDelegate(ITrialpayEventsDelegate eventsDelegate)
    {
        _eventsDelegate = eventsDelegate;
    }
}
