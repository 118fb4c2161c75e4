/*
 * Stores whether notification permission was requested, plus a list of scheduled notifications as
 * id and name pairs. AddStoredNotification appends entries; removal and lookups match by name or
 * id with a linear scan.
 */
using System.Collections.Generic;
using SoltaVex.GenericStore;

public class NotificationState : GSObject
{
	public NotificationState()
	{
	}

	public bool permissionRequested
	{
		get { return GetProperty<bool>(false, "permissionRequested"); }
		set { SetProperty(value, "permissionRequested"); }
	}

    /// <summary>
    /// One stored id and name pair, kept as GSObject properties.
    /// </summary>
    private class StoredNotification : GSObject
	{
        public StoredNotification(string notificationId, string notificationName)
        {
            this.notificationId = notificationId;
            this.notificationName = notificationName;
        }

        public StoredNotification()
		{

		}

        public string notificationId
        {
            get { return GetProperty(string.Empty, "notificationId"); }
            set { SetProperty(value, "notificationId"); }
        }

        public string notificationName
		{
            get { return GetProperty(string.Empty, "notificationName"); }
            set { SetProperty(value, "notificationName"); }
        }
	}

	private List<StoredNotification> _storedNotifications
	{
		get { return GetListProperty<StoredNotification>("storedNotifications"); }
		set { SetListProperty("storedNotifications", value); }
	}

    /// <summary>
    /// There is no duplicate check, so adding the same name twice gives two entries.
    /// </summary>
    public void AddStoredNotification(string notificationId, string notificationName)
    {
        AddItemToListProperty(new StoredNotification(notificationId, notificationName), "storedNotifications");
    }

    public void RemoveStoredNotification(string notificationName)
    {
        // List.Find returns the first entry with the name, so one call removes only one of any
        // duplicates.
        var foundNotif = _storedNotifications.Find(notif => notif.notificationName == notificationName);
        if (foundNotif != null)
            RemoveItemFromListProperty(foundNotif, "storedNotifications");
    }

    /// <summary>
    /// Returns the first match's id; an empty string means no entry has that name.
    /// </summary>
    public string GetIdForStoredNotification(string notificationName)
    {
        foreach(StoredNotification storedNotif in _storedNotifications)
        {
            if (storedNotif.notificationName == notificationName)
                return storedNotif.notificationId;
        }

        return string.Empty;
    }

	/// <summary>
	/// Mirrors the id lookup, searching by id and returning the first match's name or an empty
	/// string.
	/// </summary>
	public string GetNameForStoredNotification(string notificationId)
	{
		foreach (StoredNotification storedNotif in _storedNotifications)
		{
			if (storedNotif.notificationId == notificationId)
				return storedNotif.notificationName;
		}

		return string.Empty;
	}
}
