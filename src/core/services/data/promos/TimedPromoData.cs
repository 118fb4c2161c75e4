/*
 * Promo asset, creatable from the editor's asset menu, that adds a duration, a reminder
 * notification time, and the reference names of a reminder and a last-chance notification.
 * Serializable time spans hold the inspector values and are cast to System.TimeSpan on each read.
 */
using UnityEngine;
using SoltaVex.Core;

[CreateAssetMenu(menuName = "Promos/Timed Promo Data")]
public class TimedPromoData : PromoData
{
    [SerializeField] protected SerializableTimeSpan _duration = SerializableTimeSpan.zero;
    [SerializeField] protected SerializableTimeSpan _reminderNotificationTime = SerializableTimeSpan.zero;
    [SerializeField] protected string _reminderNotificationReferenceName = string.Empty;
    [SerializeField] protected string _lastChanceNotificationReferenceName = string.Empty;

    public System.TimeSpan duration { get { return (System.TimeSpan)_duration; } }
	public System.TimeSpan reminderNotificationTime { get { return (System.TimeSpan)_reminderNotificationTime; } }
	public string reminderNotificationReferenceName { get { return _reminderNotificationReferenceName; } }
	public string lastChanceNotificationReferenceName { get { return _lastChanceNotificationReferenceName; } }
}
