/*
 * Tracks map notifications keyed by a caller-supplied data object and keeps a pooled icon and two
 * arrows in step with the map's scroll position. Every add, remove, scroll or ShowArrows call runs
 * Refresh. Refresh finds the nearest notification beyond the panel's top and bottom edges. It also
 * hands a pooled icon to each notification whose pin rect is on screen and takes icons back from
 * those that are not. FixedUpdate then moves each claimed icon onto its pin, and the arrow
 * handlers scroll the map to the nearest target. Refresh needs the RectTransform and Canvas that
 * Start caches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;

public class MapNotificationsPanel : MonoBehaviour
{
    class MapNotification
    {
        public object notificationData;
        public GameObject scrollTo;
        public RectTransform pinTo;
        public MapNotificationsPanel panel;

        public MapNotification(object notificationObject, GameObject scrollTo, RectTransform pinTo, MapNotificationsPanel panel)
        {
            notificationData = notificationObject;
            this.scrollTo = scrollTo;
            // With no pin rect given, the icon pins to the scroll target's own RectTransform.
            this.pinTo = pinTo ?? scrollTo.GetComponent<RectTransform>();
            this.panel = panel;
        }
    }
        
    [SerializeField]
    private MapScreen _mapScreen;

    [SerializeField]
    private GameObject _upArrow;
    [SerializeField]
    private GameObject _downArrow;

    [SerializeField]
    private GameObject _notificationIconPrefab;

    private bool _hidden = false;

    private List<GameObject> _notificationIconsCache = new List<GameObject>();
    /// <summary>
    /// Holds an entry only while a notification's pin rect overlaps the screen, and each entry owns
    /// one icon from the pool.
    /// </summary>
    private Dictionary<MapNotification, GameObject> _claimedNotificationIcons = new Dictionary<MapNotification, GameObject>();

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so re-adding the same data object fails unless
    /// IsNotificationRegistered is checked first.
    /// </summary>
    private Dictionary<object, MapNotification> _mapNotifications = new Dictionary<object, MapNotification>();

    /// <summary>
    /// Set by Refresh and read by the arrow handlers; each is null when no notification lies beyond
    /// that edge.
    /// </summary>
    private MapNotification _closestAbove;
    private MapNotification _closestBelow;

    private RectTransform _rectTransform;
    private Canvas _canvas;

    public void AddNotification(object notificationData, GameObject scrollTo, RectTransform pinTo = null)
    {
        var notification = new MapNotification(notificationData, scrollTo, pinTo, this);
        _mapNotifications.Add(notificationData, notification);

        Refresh();
    }

    public bool IsNotificationRegistered(object notificationData)
    {
        return _mapNotifications.ContainsKey(notificationData);
    }

    public void RemoveNotification(object notificationData)
    {
        // The indexer throws KeyNotFoundException for data that was never registered.
        ReleaseNotificationIcon(_mapNotifications[notificationData]);
        _mapNotifications.Remove(notificationData);

        Refresh();
    }

    public void RemoveAllNotifications()
    {
        foreach(var pair in _mapNotifications)
        {
            ReleaseNotificationIcon(pair.Value);
        }
        
        // No Refresh follows, so the arrows and the closest-above and closest-below fields keep
        // their previous values until the next refresh.
        _mapNotifications.Clear();
    }

    void Start()
    {
        _mapScreen.onScrollMap += Refresh;

        _rectTransform = GetComponent<RectTransform>();
        _canvas = GetComponentInParent<Canvas>();

        Refresh();
    }

    void OnDestroy()
    {
        _mapScreen.onScrollMap -= Refresh;
    }
    
    private GameObject ClaimNotificationIcon(MapNotification notification)
    {
        if (_claimedNotificationIcons.ContainsKey(notification))
        {
            return _claimedNotificationIcons[notification];
        }
        else
        {
            // The pool grows only when every cached icon is claimed. It grows by 1.5x rounded up,
            // with a minimum of one, so its size steps 0 to 1, 1 to 2, 2 to 3 and 4 to 6.
            if (_notificationIconsCache.Count - _claimedNotificationIcons.Count == 0)
            {
                int cacheIconCount = Mathf.Max(1, Mathf.CeilToInt(_notificationIconsCache.Count * 1.5f));
                while (_notificationIconsCache.Count < cacheIconCount)
                {
                    var notificationIcon = GameObject.Instantiate(_notificationIconPrefab);
                    notificationIcon.transform.SetParent(_rectTransform, false);
                    // Each new icon is placed before the panel's existing children, so it draws
                    // behind them.
                    notificationIcon.transform.SetAsFirstSibling();
                    _notificationIconsCache.Add(notificationIcon);
                }
            }

            var freeIcons = _notificationIconsCache.Except(_claimedNotificationIcons.Values);
            var icon = freeIcons.First();
            _claimedNotificationIcons.Add(notification, icon);
            icon.SetActive(true);

            // Except is lazy, so freeIcons is evaluated again here after the new claim. It now
            // yields only the remaining unclaimed icons, and all of them are hidden.
            foreach (var otherIcon in freeIcons)
            {
                if (otherIcon != icon)
                {
                    otherIcon.SetActive(false);
                }
            }

            return icon;
        }
    }

    private void ReleaseNotificationIcon(MapNotification notification)
    {
        if (_claimedNotificationIcons.ContainsKey(notification))
        {
            var icon = _claimedNotificationIcons[notification];
            icon.SetActive(false);
            _claimedNotificationIcons.Remove(notification);
        }
    }

    void FixedUpdate()
    {
        foreach (var kvp in _claimedNotificationIcons)
        {
            var iconObject = kvp.Value;

            // update the position in relation to the map
            var notification = kvp.Key;
            // Icons follow their pins every physics step, while claiming and releasing happen only
            // in Refresh.
            var mapPosition = notification.pinTo.GetWorldRect().min;
            iconObject.transform.position = mapPosition;
        }
    }

    private void Refresh()
    {
        var topDistance = float.MaxValue;
        var bottomDistance = float.MaxValue;
        _closestAbove = _closestBelow = null;

        var panelNormalScreenRect = _rectTransform.GetScreenRect(_canvas.worldCamera);
        var screenRect = new Rect(0f, 0f, Screen.width, Screen.height);

        foreach (var notification in _mapNotifications.Values)
        {
            // check if on top or bottom edge of screen
            var target = RectTransformUtility.WorldToScreenPoint(_canvas.worldCamera, notification.scrollTo.transform.position);
            // Points with y below 0 count as below the panel and y above 1 as above it. For
            // example, y = -0.3 gives a below offset of 0.3, and y = 1.2 gives an above offset of
            // 0.2.
            var normalTarget = target.NormalizeWithin(panelNormalScreenRect, false);

            // if closer, update
            var belowOffset = 0f - normalTarget.y;
            if (belowOffset > 0f && belowOffset < bottomDistance)
            {
                bottomDistance = belowOffset;
                _closestBelow = notification;
            }
            var aboveOffset = normalTarget.y - 1f;
            if (aboveOffset > 0f && aboveOffset < topDistance)
            {
                topDistance = aboveOffset;
                _closestAbove = notification;
            }

            // update visibility
            var notificationRect = notification.pinTo.GetScreenRect(_canvas.worldCamera);
            // Visibility is tested against the whole screen, not the panel, and it uses the pin
            // rect rather than the scroll target.
            var visible = notificationRect.Overlaps(screenRect);

            if (visible)
            {
                ClaimNotificationIcon(notification);
            }
            else
            {
                ReleaseNotificationIcon(notification);
            }
        }

        // Hiding suppresses only the arrow objects, because the closest-above and closest-below
        // fields are still updated.
        _upArrow.SetActive(!_hidden && _closestAbove != null);
        _downArrow.SetActive(!_hidden && _closestBelow != null);
    }

    public void ShowArrows(bool show)
    {
        _hidden = !show;
        Refresh();
    }

    public void HandlePressUpArrow()
    {
        if (_closestAbove != null)
        {
            // The sound plays only when there is a target to scroll to.
            AudioController.instance.PlaySound(DataManager.instance.audioConfigurationData.redArrow.asset);
            _mapScreen.ScrollToFrame(_closestAbove.scrollTo);
        }
    }

    public void HandlePressDownArrow()
    {
        if (_closestBelow != null)
        {
            AudioController.instance.PlaySound(DataManager.instance.audioConfigurationData.redArrow.asset);
            _mapScreen.ScrollToFrame(_closestBelow.scrollTo);
        }
    }
}
