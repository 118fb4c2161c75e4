/*
 * Runs one map trading spot: Initialize finds the map's notification panel, queues a character and
 * refreshes the display. The trading button opens a trading dialog only when the spawning timer
 * has reached zero and no trade is running, handing it the current trade data plus callbacks to
 * start trading or queue another character. Each frame, a live trading timer feeds the timer text
 * and progress bar. RefreshNotifications keeps the speech-bubble notification in step with that
 * same readiness test.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

 public class TradingItem : MonoBehaviour
 {
    [SerializeField] GameObject _characterContainer;
    [SerializeField] Button _characterButton;
    [SerializeField] Image _characterImage;
    [SerializeField] GameObject _timer;
    [SerializeField] ProgressBar _timerProgressBar;
    [SerializeField] TextMeshProUGUI _timerText;
    [SerializeField] GameObject _speechBubble;
    [SerializeField] Button _speechBubbleButton;
    [SerializeField] Image _speechBubbleImage;
    [SerializeField] Sprite _notificationSprite;

    private TimerService.TimerEventRequest _spawningTimerRequest;
    private TimerService.TimerEventRequest _tradingTimerRequest;

    private Character _currentCharacter;
    private TradeData _currentTradingData;
    private bool _isTrading;
    private bool _isCollectReady;
    private static System.Random rnd;
    private MapNotificationsPanel _notificationsPanel;

    public void Initialize(MapScreen mapScreen)
    {
        _notificationsPanel = mapScreen.GetComponentInChildren<MapNotificationsPanel>();
        // The generator is static, so each Initialize call replaces the one shared by every
        // TradingItem.
        rnd = new System.Random();
        QueueForNewCharacter();
        UpdateDisplay();
    }

    private void QueueForNewCharacter()
    {
        
    }

    private void ShowRandomCharacter()
    {       
    }

    public void HandleTradingButtonPressed()
    {
        // Requires the spawn timer's remaining time to be exactly zero and no trade in progress;
        // otherwise the press does nothing.
        if(_spawningTimerRequest != null && _spawningTimerRequest.remainingTime == TimeSpan.Zero && !_isTrading)
        {
            ScreenManager.instance.ShowDialogAsync<TradingDialog>("TradingDialog", true, false, (dialog) =>
            {
                dialog.Initialize(_currentTradingData, StartTrading, QueueForNewCharacter);
            });
        }        
    }

    private void StartTrading()
    {

    }

    private void CollectReady()
    {
        _isTrading = false;
        _isCollectReady = true;
        UpdateDisplay();
    }

    public void HandleClaimButtonPressed()
    {

    }

    private void Update()
    {
        // With no trading timer request, the text and bar keep their last values.
        if (_tradingTimerRequest != null)
        {
            _timerText.text = FormattingUtilities.GetFormattedFriendlyTime(_tradingTimerRequest.remainingTime);
            _timerProgressBar.progress = _tradingTimerRequest.progressionPercent;
        }       
    }

    private void UpdateDisplay()
    {
        
    }
    
    void RefreshNotifications()
    {
        if (_notificationsPanel == null) { return; }

        bool hasNotification = _spawningTimerRequest != null && _spawningTimerRequest.remainingTime == TimeSpan.Zero && !_isTrading;

        // Changes registration only when it differs from the wanted state, so repeated calls never
        // add the button twice.
        if (hasNotification != _notificationsPanel.IsNotificationRegistered(_speechBubbleButton))
        {
            if (hasNotification)
            {
                _notificationsPanel.AddNotification(_speechBubbleButton, gameObject, _speechBubbleButton.GetComponent<RectTransform>());
            }
            else
            {
                _notificationsPanel.RemoveNotification(_speechBubbleButton);
            }
        }
    }
}
