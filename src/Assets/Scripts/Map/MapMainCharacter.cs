/*
 * Drives one main character's figure on the map: whether it is shown, and its trade bubble and
 * notification while the current trade targets this character. Setup draws the figure, syncs the
 * notification and bubble from the saved trade state, then subscribes to trade and character-added
 * events. Cleanup removes those same handlers and hides the bubble. Because += adds a handler
 * again on each call, every Setup should be paired with one Cleanup before Setup runs again.
 */
using System;
using SoltaVex.Core;
using SoltaVex.Utility;
using UnityEngine;
using UnityEngine.UI;

public class MapMainCharacter : MonoBehaviour
{
    [SerializeField]
    [WeakReference]
    private AssetReferenceCharacterData _mainCharacterData;
    public CharacterData characterData { get { return _mainCharacterData.asset; } }
    [SerializeField]
    private Image _mainCharacterImage;
    public Image mainCharacterImage { get { return _mainCharacterImage; } }
    [SerializeField]
    private Button _tradeBubble;

    private bool _tradeBubbleActive;

    [SerializeField]
    private MapNotificationsPanel _notificationsPanel;

    public void Setup()
    {
        UpdateCharacterDisplay();
        RefreshNotifications();

        HideTrade();
        // The bubble is hidden first, then reopened only when the stored trade names this
        // character, so leftover state from an earlier session cannot stay visible.
        if (UserData.current.tradeState.currentTradeData != null && UserData.current.tradeState.currentTradeData.tradeCharacter == characterData)
        {
            ShowTrade(false);
        }

        TradeService.instance.onTradeAvailable += HandleTradeAvailable;
        TradeService.instance.onTradeComplete += HideTrade;
        TradeService.instance.onTradeCancelled += HideTrade;

        UserData.current.onCharacterAdded += HandleCharacterAdded;
    }

    public void Cleanup()
    {
        TradeService.instance.onTradeAvailable -= HandleTradeAvailable;
        TradeService.instance.onTradeComplete -= HideTrade;
        TradeService.instance.onTradeCancelled -= HideTrade;
        
        UserData.current.onCharacterAdded -= HandleCharacterAdded;

        HideTrade();
    }

    public void RefreshTrade()
    {
        // Recomputes the bubble purely from saved trade state; HideTrade here also re-syncs the
        // notification.
        if (UserData.current.tradeState.currentTradeData != null && UserData.current.tradeState.currentTradeData.tradeCharacter == characterData)
        {
            ShowTrade(false);
        }
        else
        {
            HideTrade();
        }
    }

    /// <summary>
    /// The parameter hides the characterData property, so the comparison uses the serialized asset
    /// directly; a null argument never matches.
    /// </summary>
    private void HandleTradeAvailable(CharacterData characterData)
    {
        if (characterData != null && characterData == _mainCharacterData.asset)
        {
            ShowTrade(false);
        }

        RefreshNotifications();
    }

    private void HandleCharacterAdded(Character character)
    {
        UpdateCharacterDisplay();
        RefreshNotifications();
    }

    private void UpdateCharacterDisplay()
    {
        _mainCharacterImage.sprite = characterData.smallSprite;

        // The whole object is toggled, so a locked character also hides its bubble and image.
        if (UserData.current.IsCharacterUnlocked(characterData))
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ShowSparkle()
    {
        var sparkleObject = _mainCharacterImage.gameObject;
        sparkleObject.SetActive(true);
        // Activates the image and sets its sprite before reading the rect, so the sparkle is
        // placed from the image's world position and size.
        _mainCharacterImage.sprite = characterData.smallSprite;
        _mainCharacterImage.preserveAspect = true;
        var sparkleRect = sparkleObject.GetComponent<RectTransform>();
        if (null != sparkleRect)
        {
            ScreenManager.instance.mapScreen.ShowCharacterSparkle(sparkleObject.transform.position, sparkleRect.rect);
        }
    }

    private void RefreshNotifications()
    {
        if (_notificationsPanel == null)
        {
            return;
        }

        // Adds or removes only when the wanted state differs from what the panel has registered
        // under this image, so repeated calls never register the image twice.
        var needsNotification = UserData.current.tradeState.currentTradeData != null && UserData.current.tradeState.currentTradeData.tradeCharacter == characterData;
        if (needsNotification != _notificationsPanel.IsNotificationRegistered(_mainCharacterImage))
        {
            if (needsNotification)
            {
                _notificationsPanel.AddNotification(_mainCharacterImage, gameObject, _mainCharacterImage.GetComponent<RectTransform>());
            }
            else
            {
                _notificationsPanel.RemoveNotification(_mainCharacterImage);
            }
        }
    }

    /// <summary>
    /// With showOnlyActive true, the bubble reappears only if an earlier full show left the flag
    /// set, and its click listener is left as it was. With false, the bubble is activated, the flag
    /// is set and the click listener is replaced with one that opens the trading dialog.
    /// </summary>
    public void ShowTrade(bool showOnlyActive = false)
    {
        if (null != _tradeBubble)
        {
            if (showOnlyActive)
            {
                if (_tradeBubbleActive)
                {
                    _tradeBubble.gameObject.SetActive(true);
                }
            }
            else
            {
                _tradeBubble.gameObject.SetActive(true);
                _tradeBubbleActive = true;

                _tradeBubble.onClick.RemoveAllListeners();
                _tradeBubble.onClick.AddListener(() =>
                {
                    ScreenManager.instance.ShowDialogAsync<TradingDialog>(
                        "TradingDialog",
                        true,
                        false,
                        (dialog) =>
                        {
                            dialog.Initialize(UserData.current.tradeState.currentTradeData, null, TradeService.instance.CancelTrade);
                        }
                    );
                });
            }
        }
    }

    public void HideTrade()
    {
        HideTrade(true);
    }

    /// <summary>
    /// Passing false only hides the bubble and keeps the flag and listener, so ShowTrade(true) can
    /// bring it back. Passing true also clears both and re-syncs the notification.
    /// </summary>
    public void HideTrade(bool clearTradeData)
    {
        if (null != _tradeBubble)
        {
            if (clearTradeData)
            {
                _tradeBubbleActive = false;
                _tradeBubble.onClick.RemoveAllListeners();
            }
            _tradeBubble.gameObject.SetActive(false);
        }

        if (clearTradeData)
        {
            RefreshNotifications();
        }
    }
}
