/*
 * A ScriptableObject asset, created from the "Notifications/Notification Data" menu, that holds
 * localizable text, a sound name and a duration for one notification. ToCrossPlatformNotification
 * converts these settings into a native-plugin notification object, choosing the body text by the
 * current platform and always attaching the Android-only properties.
 */
using VoxelBusters.NativePlugins;

using SoltaVex.Core;
using SoltaVex.Services.Localization;

using UnityEngine;

/// <summary>
/// Notification configuration.
/// </summary>
[CreateAssetMenu(menuName = "Notifications/Notification Data")]
public class NotificationData : ScriptableObject
{
    [Header("Notification Properties")]
    [SerializeField] private string _referenceName = string.Empty;
    [SerializeField] private string _soundName = string.Empty;
    [SerializeField] private SerializableTimeSpan _notificationDuration = SerializableTimeSpan.zero;

    [SerializeField] private LocalizableString _androidContent;
    [SerializeField] private LocalizableString _iosContent;

    [Header("Android Specific Properties")]
    [SerializeField] private LocalizableString _androidTitle;
    [SerializeField] private LocalizableString _androidTickerText;

    public string referenceName { get { return _referenceName; } }
    /// <summary>
    /// The cast to long drops any fraction; for example, a duration of 90.7 seconds is reported as
    /// 90.
    /// </summary>
    public long notificationDuration { get { return (long)_notificationDuration.totalSeconds; } }

    /// <summary>
    /// Create native plugin notification object.
    /// </summary>
    /// <returns>Native plugin notification class</returns>
    public CrossPlatformNotification ToCrossPlatformNotification()
    {
        CrossPlatformNotification notification = new CrossPlatformNotification();
        notification.SoundName = _soundName;
        // Only the iPhone player uses the iOS body. Every other platform, including the editor,
        // uses the Android body.
        notification.AlertBody = (Application.platform == RuntimePlatform.IPhonePlayer ? _iosContent : _androidContent).GetLocalized();

        // Title and ticker text are filled in on every platform, not only on Android.
        CrossPlatformNotification.AndroidSpecificProperties androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        androidProperties.ContentTitle = _androidTitle.GetLocalized();
        androidProperties.TickerText = _androidTickerText.GetLocalized();
        notification.AndroidProperties = androidProperties;

        return notification;
    }
}
