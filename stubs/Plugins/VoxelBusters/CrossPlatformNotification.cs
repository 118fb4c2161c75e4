// Stand-in for VoxelBusters Native Plugins (VoxelBusters.NativePlugins): a local notification's content, fire date and the id it gets when scheduled.
using System;

namespace VoxelBusters.NativePlugins
{
    public class CrossPlatformNotification
    {
        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
        }

        private string _notificationID;

        public string AlertBody { get; set; }
        public string SoundName { get; set; }
        public DateTime FireDate { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        /// <summary>The id given by NotificationService.ScheduleLocalNotification; null until scheduled.</summary>
        public string GetNotificationID()
        {
            return _notificationID;
        }

        internal void SetNotificationID(string notificationID)
        {
            _notificationID = notificationID;
        }

        public override string ToString()
        {
            return string.Format("[{0}] {1} at {2:yyyy-MM-dd HH:mm:ss}", _notificationID, AlertBody, FireDate);
        }
    }
}
