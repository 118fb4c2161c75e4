// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): local notifications kept in memory; one whose fire date passes while the game runs is delivered to it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class NotificationService
    {
        private readonly List<CrossPlatformNotification> _scheduled = new List<CrossPlatformNotification>();
        private readonly List<CrossPlatformNotification> _delivered = new List<CrossPlatformNotification>();
        private bool _watching;

        /// <summary>Raised when the app was opened from a notification.</summary>
        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent;

        /// <summary>Raised when a notification fires while the app is running.</summary>
        public static event Action<CrossPlatformNotification> DidReceiveLocalNotificationEvent;

        /// <summary>Asks the user's permission to alert in these ways; there is no one to ask here, so it is noted only.</summary>
        public void RegisterNotificationTypes(NotificationType types)
        {
            Debug.Log("[NotificationService] Registered notification types: " + types);
        }

        /// <summary>Schedules the notification and returns the id it is known by.</summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            // Unique across runs and devices: the save that keeps it by name may move to another device.
            string id = Guid.NewGuid().ToString("N");
            notification.SetNotificationID(id);
            _scheduled.Add(notification);
            Debug.Log("[NotificationService] Scheduled " + notification);

            if (!_watching)
            {
                _watching = true;
                PluginHost.onUpdate += DeliverDueNotifications;
            }
            PluginHost.Ensure();
            return id;
        }

        public void CancelLocalNotification(string notificationID)
        {
            _scheduled.RemoveAll(notification => notification.GetNotificationID() == notificationID);
        }

        /// <summary>Removes the delivered notifications from the notification tray.</summary>
        public void ClearNotifications()
        {
            // This stub only empties its in-memory list of delivered notifications, which nothing
            // else here reads. The device plugin instead clears the notifications the system
            // shows.
            _delivered.Clear();
        }

        /// <summary>The notifications waiting for their fire date, soonest first.</summary>
        public IList<CrossPlatformNotification> GetScheduledLocalNotifications()
        {
            List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>(_scheduled);
            scheduled.Sort((a, b) => a.FireDate.CompareTo(b.FireDate));
            return scheduled;
        }

        private void DeliverDueNotifications()
        {
            DateTime now = DateTime.Now;
            List<CrossPlatformNotification> due = _scheduled.FindAll(notification => notification.FireDate <= now);
            foreach (CrossPlatformNotification notification in due)
            {
                _scheduled.Remove(notification);
                _delivered.Add(notification);
                Debug.Log("[NotificationService] Delivered " + notification);
                DidReceiveLocalNotificationEvent?.Invoke(notification);
            }
        }
    }
}
