/*
 * Holds a notification image reference for a store button.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreButton : MonoBehaviour
{
    [SerializeField] Image _notificationImage = null;

    public void CheckNotifications()
    {
    }
}
