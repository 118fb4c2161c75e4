// Stand-in for the Trialpay offerwall SDK (global namespace): told when an event's status changes.
public interface IEventStatusChangeListener
{
    void OnStatusChange(TrialpayEvent tpEvent, TPEventStatus status);
}
