/*
 * Looks up notifications by reference name in a serialized array and gives their content and
 * delay. GetNotificationTimeFunc returns a delegate, so a time is read when it is invoked rather
 * than when the delegate is created.
 */
using SoltaVex;
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

[CreateAssetMenu(menuName = "Settings/Notifications")]
public class NotificationConfigurationData : ScriptableObject
{
    [SerializeField]
    private NotificationData[] _notifications;

    /// <summary>
    /// Linear search: the first entry whose referenceName matches wins, and null is returned if
    /// none does.
    /// </summary>
    public CrossPlatformNotification GetNotification(string notificationName)
    {
        foreach (var data in _notifications)
        {
            if (data.referenceName == notificationName)
            {
                return data.ToCrossPlatformNotification();
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match search as GetNotification, with 0 as the result when no entry has the name.
    /// </summary>
    public long GetDefaultNotificationTime(string notificationName)
    {
        foreach(var data in _notifications)
        {
            if(data.referenceName == notificationName)
            {
                return data.notificationDuration;
            }
        }
        return 0;
    }

    /// <summary>
    /// Two names read live values from DataManager, and every other name falls back to the
    /// configured duration.
    /// </summary>
    public Func<long> GetNotificationTimeFunc(string notificationName)
    {
        switch (notificationName)
        {
            case "TimerTrunk":
                // The float interval is truncated by the cast, so 90.7 seconds becomes 90.
                return () => (long)Singleton<DataManager>.instance.storeConfigurationData.timerTrunkIntervalSeconds;
            case "VideoAd":
                return () => (long)Singleton<DataManager>.instance.adBonusData.GetBonusDuration();
            default:
                // The lookup runs again on each call of the delegate, not once when it is created.
                return () => GetDefaultNotificationTime(notificationName);
        }
    }
}
