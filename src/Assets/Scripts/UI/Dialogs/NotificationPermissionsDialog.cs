/*
 * Asks the player for notification permission. Awake localizes the title and button labels and
 * wires both buttons. Initialize supplies the body text, a notification name and a function that
 * returns when to notify. Yes sends an action event, requests permission and schedules the
 * notification if the time is positive. No and the back button both send a denial event and close.
 */
using SoltaVex.Services;
using SoltaVex.Services.Mentor;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPermissionsDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _contentText;

    [SerializeField]
    private Button _yesButton;

    [SerializeField]
    private Button _noButton;

    private string _notificationName;

    /// <summary>
    /// Evaluated only when Yes is pressed, so the time is computed at that moment rather than when
    /// the dialog was initialized.
    /// </summary>
    private Func<long> _notificationTimeFunc;

    private void Awake()
    {
        _titleText.text = DataManager.instance.uiLocalizationSettings.notificationDialogTitle.GetLocalized();
        // Listeners are added here in code, so the buttons need no inspector wiring, and Awake
        // runs once per instance.
        _noButton.onClick.AddListener(OnNoButtonClicked);
        _yesButton.onClick.AddListener(OnYesButtonClicked);

        // Each label is set only if the button has a TextMeshProUGUI child, so a button without
        // one keeps working.
        TextMeshProUGUI text = _noButton.GetComponentInChildren<TextMeshProUGUI>();
        if (text != null)
        {
            text.text = DataManager.instance.uiLocalizationSettings.fuckOff.GetLocalized();
        }

        text = _yesButton.GetComponentInChildren<TextMeshProUGUI>();
        if (text != null)
        {
            text.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
        }
    }

    public void Initialize(string content, string notificationName, Func<long> notificationTimeFunc)
    {
        _contentText.text = content;
        _notificationName = notificationName;
        _notificationTimeFunc = notificationTimeFunc;
    }

    private void OnYesButtonClicked()
    {
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("Notification Permissions Granted", "NotificationPermissionsDialog"));
        LocalNotificationService.instance.RequestNotificationPermission();
        // A null function gives 0, and any result of 0 or less skips scheduling, though the
        // permission request above still happens.
        long notificationTime = _notificationTimeFunc != null ? _notificationTimeFunc() : 0;
        if (notificationTime > 0)
        {
            LocalNotificationService.instance.ScheduleNotification(_notificationName, notificationTime, 5);
        }
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // Back counts as a denial and sends the same event as No.
        OnNoButtonClicked();
    }

    private void OnNoButtonClicked()
    {
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("Notification Permissions Denied", "NotificationPermissionsDialog"));
        Close();
    }
}
