using System;
using System.Collections;
using UnityEngine;
using SoltaVex.Services.Mentor;
using VoxelBusters.NativePlugins;

/// <summary>
/// Serivce that fires local push notifications.
/// </summary>
public class LocalNotificationService : ServiceBase
{
    private int _cachedPushNotifCount = 0;

    private static LocalNotificationService _instance;

    private bool _initialized;
    private CrossPlatformNotification _cachedLaunchNotification;

    /// <summary>
    /// Hook into this event if you need to perform actions when the application
    /// is launched to directly respond to a particular notification.
    /// </summary>
    public event Action<CrossPlatformNotification> onLaunchedWithNotification;

    /// <summary>
    /// Hook into this event if you need to respond to notifications that occur
    /// while the application is being used (i.e. user didn't exit out of the app),
    /// but only when your application doesn't manage playing that notification over
    /// the regular in-game UI (some MMO games use this).
    /// </summary>
    public event Action<CrossPlatformNotification> onReceivedNotification;

    public static LocalNotificationService instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;

        NotificationService.DidLaunchWithLocalNotificationEvent += OnLaunchedWithLocalNotification;
        NotificationService.DidReceiveLocalNotificationEvent += OnReceivedLocalNotification;
    }

    public override void Initialize()
    {
        base.Initialize();

        NPBinding.NotificationService.ClearNotifications();

        RequestNotificationPermission();

        if (_cachedLaunchNotification != null)
        {
            if (onLaunchedWithNotification != null)
            {
                onLaunchedWithNotification(_cachedLaunchNotification);
            }

            string localNotifName =
                UserData.current.notificationState.GetNameForStoredNotification(
                    _cachedLaunchNotification.GetNotificationID());

            //Log to mentor
            Mentor.Instance.SendEvent(new ELRIRAActionEvent("Launch From Notification", localNotifName));

            RemoveNotificationById(_cachedLaunchNotification.GetNotificationID());

            _cachedLaunchNotification = null;
        }

        _initialized = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        NotificationService.DidLaunchWithLocalNotificationEvent -= OnLaunchedWithLocalNotification;
        NotificationService.DidReceiveLocalNotificationEvent -= OnReceivedLocalNotification;
    }

    public void RequestNotificationPermission()
    {
        UserData.current.notificationState.permissionRequested = true;

        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);
    }

    public void ScheduleNotification(string notificationName, long notifyInSeconds)
    {
        RemoveNotificationByName(notificationName);

        //Find specified notification preset (if exists)
        CrossPlatformNotification notification = DataManager.instance.notificationConfigurationData.GetNotification(notificationName);

        //Only schedule if found
        if (notification != null)
        {
            notification.FireDate = DateTime.Now.AddSeconds(notifyInSeconds);
            NPBinding.NotificationService.ScheduleLocalNotification(notification);

            UserData.current.notificationState.AddStoredNotification(notification.GetNotificationID(), notificationName);
        }
        else
        {
            SoltaVex.Services.Debugging.Debug.LogWarning("Tried to schedule notification for non-existant ID: " + notificationName);
        }
    }

    public void ScheduleNotification(string notificationName, long notifyInSeconds, float delay)
    {
        StartCoroutine(ScheduleNotificationCoroutine(notificationName, notifyInSeconds, delay));
    }

    public void CancelNotification(string notificationName)
    {
        RemoveNotificationByName(notificationName);
    }

    private IEnumerator ScheduleNotificationCoroutine(string notificationName, long notifyInSeconds, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        ScheduleNotification(notificationName, notifyInSeconds);
    }

    private void RemoveNotificationByName(string notificationName)
    {
        string notificationId = UserData.current.notificationState.GetIdForStoredNotification(notificationName);

        NPBinding.NotificationService.CancelLocalNotification(notificationId);

        UserData.current.notificationState.RemoveStoredNotification(notificationName);
    }

    private void RemoveNotificationById(string notificationId)
    {
        NPBinding.NotificationService.CancelLocalNotification(notificationId);

        string notificationName = UserData.current.notificationState.GetNameForStoredNotification(notificationId);

        UserData.current.notificationState.RemoveStoredNotification(notificationName);
    }

    private void OnLaunchedWithLocalNotification(CrossPlatformNotification notification)
    {
        //Handle notification state on state/screen load, just in case
        if (_initialized)
        {
            if (onLaunchedWithNotification != null)
            {
                onLaunchedWithNotification(notification);
            }

            string localNotifName =
                UserData.current.notificationState.GetNameForStoredNotification(notification.GetNotificationID());

            //Log to mentor
            Mentor.Instance.SendEvent(new ELRIRAActionEvent("Launch From Notification", localNotifName));

            RemoveNotificationById(notification.GetNotificationID());
        }
        else //Cache stuff if we haven't been initialized yet (this occured during app launch, on state load)
        {
            _cachedLaunchNotification = notification;
        }
    }

    private void OnReceivedLocalNotification(CrossPlatformNotification notification)
    {
        //Trigger delegate
        if (onReceivedNotification != null)
        {
            onReceivedNotification(notification);
        }

        //Remove stored notification
        RemoveNotificationById(notification.GetNotificationID());
    }
}
