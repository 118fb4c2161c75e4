// Stand-in for the Trialpay offerwall SDK (global namespace): told when an event's offerwall opens, closes, can't open, or opens a flow.
public interface ITrialpayEventsDelegate
{
    void DidOpenEvent(TrialpayEvent tpEvent);
    void DidCloseEvent(TrialpayEvent tpEvent);
    void EventIsUnavailable(TrialpayEvent tpEvent);
    void OpenFlow(TrialpayEvent tpEvent, string flowId);
}
