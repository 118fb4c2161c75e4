// Stand-in for the Trialpay offerwall SDK (global namespace): a named offerwall event; firing it opens the offerwall (printed) and reports to the events delegate.
using System.Collections.Generic;
using UnityEngine;

public class TrialpayEvent
{
    private static readonly List<TrialpayEvent> _events = new List<TrialpayEvent>();

    private readonly string _name;
    private IEventStatusChangeListener _statusListener;
    private TPEventStatus _status = TPEventStatus.UNAVAILABLE;

    private TrialpayEvent(string name)
    {
        _name = name;
    }

    public static TrialpayEvent CreateEvent(string name)
    {
        TrialpayEvent tpEvent = new TrialpayEvent(name);
        _events.Add(tpEvent);
        tpEvent.Refresh();
        return tpEvent;
    }

    public string GetName()
    {
        return _name;
    }

    /// <summary>The listener is told the current status at once, and again whenever it changes.</summary>
    public void SetOnStatusChangeListener(IEventStatusChangeListener listener)
    {
        _statusListener = listener;
        if (_statusListener != null)
        {
            _statusListener.OnStatusChange(this, _status);
        }
    }

    public void Fire()
    {
        ITrialpayEventsDelegate eventsDelegate = Trialpay.eventsDelegate;

        if (_status != TPEventStatus.AVAILABLE)
        {
            Debug.Log("[Trialpay] Event is unavailable: " + _name);
            if (eventsDelegate != null)
            {
                eventsDelegate.EventIsUnavailable(this);
            }
            return;
        }

        Debug.LogFormat("[Trialpay] Offerwall opened for event '{0}', sid '{1}'", _name, Trialpay.sid);
        if (eventsDelegate != null)
        {
            eventsDelegate.DidOpenEvent(this);
        }

        // The close is reported at once, in the same call as the open; the real SDK reports it
        // only after the user closes the offerwall.
        Debug.LogFormat("[Trialpay] Offerwall closed for event '{0}'", _name);
        if (eventsDelegate != null)
        {
            eventsDelegate.DidCloseEvent(this);
        }
    }

    internal static void RefreshAll()
    {
        foreach (TrialpayEvent tpEvent in _events)
        {
            tpEvent.Refresh();
        }
    }

    private void Refresh()
    {
        TPEventStatus status = Trialpay.isReady && !string.IsNullOrEmpty(_name) ? TPEventStatus.AVAILABLE : TPEventStatus.UNAVAILABLE;
        if (status != _status)
        {
            _status = status;
            if (_statusListener != null)
            {
                _statusListener.OnStatusChange(this, _status);
            }
        }
    }
}
