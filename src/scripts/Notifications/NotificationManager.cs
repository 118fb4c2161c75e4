/*
 * Tracks named boolean conditions and notifies subscribers when they change. Each tag maps to an
 * evaluator plus the game events (cash, hash coins, ad availability) that should re-check it.
 * Initialize hooks those events and creates the per-trigger tag lists, so it must run before any
 * RegisterNotification. When an event fires, every tag listed under its trigger is re-evaluated,
 * and its callbacks run only if the result differs from the last delivered value. Subscribing
 * delivers the current value to the new callback right away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;

    private Dictionary<string, NotificationItem> _registeredNotifications = new Dictionary<string, NotificationItem>();
    private Dictionary<NotificationTrigger, List<string>> _registeredNotificationTriggerMap = new Dictionary<NotificationTrigger, List<string>>();


    /// <summary>
    /// Per-tag record; state is the last value handed to callbacks and stays null until the first
    /// delivery.
    /// </summary>
    private class NotificationItem
    {
        public List<NotificationTrigger> triggers;
        public Func<bool> evaluate;
        public Action<bool> callback;
        public bool? state;

        public NotificationItem(Func<bool> evaluate, List<NotificationTrigger> triggers)
        {
            this.evaluate = evaluate;
            this.triggers = triggers;
        }
    }

    public enum NotificationTrigger
    {
        CashChanged,
        HashCoinsChanged,
        AdReady
    }

    public static NotificationManager instance
    {
        get
        {
            // Searched for in the scene on first use; if no instance exists it stays null and is
            // searched for again on the next access.
            if (_instance == null)
            {
                _instance = FindObjectOfType<NotificationManager>();
            }

            return _instance;
        }
    }

    public void Initialize()
    {
        UserData.current.onCashChanged += HandleCashChanged;
        UserData.current.onHashCoinsChanged += HandleHashCoinsChanged;
        AdMediation.instance.onVideoAvailabilityChanged += HandleVideoAvailabilityChanged;

        // Calling Initialize a second time throws, since these keys already exist.
        _registeredNotificationTriggerMap.Add(NotificationTrigger.CashChanged, new List<string>());
        _registeredNotificationTriggerMap.Add(NotificationTrigger.HashCoinsChanged, new List<string>());
        _registeredNotificationTriggerMap.Add(NotificationTrigger.AdReady, new List<string>());
    }

    private void HandleCashChanged(UserData user, double value)
    {
        CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.CashChanged]);
    }

    private void HandleHashCoinsChanged(UserData user, double value)
    {
        CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.HashCoinsChanged]);
    }

    private void HandleVideoAvailabilityChanged(bool available)
    {
        // Only a change to available re-checks; losing an ad does not.
        if (available)
        {
            CheckNotifications(_registeredNotificationTriggerMap[NotificationTrigger.AdReady]);
        }
    }

    private void CheckNotifications(List<string> tagList)
    {
        for (int i = 0; i < tagList.Count; i++)
        {
            NotificationItem item = _registeredNotifications[tagList[i]];
            bool evaluate = item.evaluate();
            // Example: with state null and an evaluator returning true, callback(true) runs;
            // another true is skipped; a later false gives callback(false).
            if (item.state == null || evaluate != item.state)
            {
                // Without subscribers the state is not recorded, so the first subscriber later
                // receives a fresh delivery.
                if (item.callback != null)
                {
                    item.state = evaluate;
                    item.callback(item.state.Value);
                }
            }
        }
    }

    public void RegisterNotification(Func<bool> evaluate, string tag, List<NotificationTrigger> triggers)
    {
        // A repeated tag is ignored, keeping the first evaluator and triggers.
        if (!_registeredNotifications.ContainsKey(tag))
        {
            _registeredNotifications.Add(tag, new NotificationItem(evaluate, triggers));
            for (int i = 0; i < triggers.Count; i++)
            {
                // Throws if Initialize has not created this trigger's list.
                _registeredNotificationTriggerMap[triggers[i]].Add(tag);
            }
        }
    }

    public void UnregisterNotification(string tag)
    {
        if (_registeredNotifications.ContainsKey(tag))
        {
            for (int i = 0; i < _registeredNotifications[tag].triggers.Count; i++)
            {
                _registeredNotificationTriggerMap[_registeredNotifications[tag].triggers[i]].Remove(tag);
            }
            _registeredNotifications.Remove(tag);
        }
    }

    public void SubscribeNotification(string tag, Action<bool> callback)
    {
        if (_registeredNotifications.ContainsKey(tag))
        {
            _registeredNotifications[tag].callback += callback;
            bool? previousState = _registeredNotifications[tag].state;
            // If the value changed, or was never set, this call delivers it to all callbacks,
            // including the new one.
            CheckNotifications(new List<string> { tag });
            // Otherwise only the new callback hears the unchanged value, so existing subscribers
            // are not notified twice.
            if (callback != null && previousState.HasValue && previousState == _registeredNotifications[tag].state)
            {
                callback(previousState.Value);
            }
        }
    }

    public void UnsubscribeNotification(string tag, Action<bool> callback)
    {
        if (_registeredNotifications.ContainsKey(tag))
        {
            _registeredNotifications[tag].callback -= callback;
        }
    }

    public bool IsNotificationRegistered(string tag)
    {
        return _registeredNotifications.ContainsKey(tag);
    }

    public bool CheckNotificationState(string tag)
    {
        if (_registeredNotifications.ContainsKey(tag))
        {
            // Runs the evaluator fresh without touching the stored state; unknown tags read as
            // false.
            return _registeredNotifications[tag].evaluate();
        }
        return false;
    }
}
