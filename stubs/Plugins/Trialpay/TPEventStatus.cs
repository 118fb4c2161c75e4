// Stand-in for the Trialpay offerwall SDK (global namespace): whether an event has offers to show.
public enum TPEventStatus
{
    UNAVAILABLE,
    AVAILABLE
}
