/*
 * Shows the two character slots of a map business and a trade bubble over whichever slot holds the
 * character of the current trade. Setup stores the business that ShowTrade and
 * UpdateCharacterDisplay read, opens a bubble if a trade is already pending, and subscribes
 * HideTrade to trade completion and cancellation. Cleanup clears the business and removes those
 * handlers, so those two methods depend on Setup having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Utility;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;

public class MapPanelCharacters : MonoBehaviour
{
    [SerializeField]
    private Image _character1Image;

    [SerializeField]
    private Image _character2Image;

    [SerializeField]
    private Button _character1TradeBubble;

    [SerializeField]
    private Button _character2TradeBubble;

    /// <summary>
    /// The associated business. We save this in case we need to update display.
    /// </summary>
    private Business _business;

    /// <summary>
    /// Set up to register for events.
    /// </summary>
    public void Setup(Business business)
    {
        _business = business;

        HideTrade();
        if (UserData.current.tradeState.currentTradeData != null && _business.HasTrade())
        {
            ShowTrade();
        }

        TradeService.instance.onTradeComplete += HideTrade;
        TradeService.instance.onTradeCancelled += HideTrade;
    }

    /// <summary>
    /// Gets the image component for a character.
    /// </summary>
    public Image GetNthCharacterImage(int characterNum)
    {
        // Only 0 and 1 map to a slot; any other number returns null.
        Image characterImage = null;
        switch (characterNum)
        {
            case 0: characterImage = _character1Image; break;
            case 1: characterImage = _character2Image; break;
        }

        return characterImage;
    }

    /// <summary>
    /// Gets the list of images being displayed for characters.
    /// </summary>
    public List<GameObject> GetCharacterImages()
    {
        // Unassigned slots are skipped, so the list holds zero to two objects in slot order.
        var characterImages = new List<GameObject>();
        if (null != _character1Image)
        {
            characterImages.Add(_character1Image.gameObject);
        }
        if (null != _character2Image)
        {
            characterImages.Add(_character2Image.gameObject);
        }

        return characterImages;
    }

    /// <summary>
    /// CLeans up everything that is no longer needed.
    /// </summary>
    public void Cleanup()
    {
        _business = null;

        TradeService.instance.onTradeComplete -= HideTrade;
        TradeService.instance.onTradeCancelled -= HideTrade;

        HideTrade();
    }

    public void ShowTrade()
    {
        // While a boss is active on this same business, no bubble is shown.
        if (UserData.current.bossState.isBossActive && _business == UserData.current.bossState.bossSpawningBusiness)
        {
            return;
        }

        // Reads currentTradeData without a null check, so callers must ensure a trade exists.
        // IndexOf gives -1 when the trade character is not associated with this business.
        var characterIndex = _business.businessData.associatedCharacters.IndexOf(UserData.current.tradeState.currentTradeData.tradeCharacter);
        if (characterIndex != -1)
        {
            // Index 0 uses the first bubble and every other found index uses the second, so index
            // 2 would also land on the second bubble.
            var bubble = characterIndex == 0 ? _character1TradeBubble : _character2TradeBubble;
            bubble.gameObject.SetActive(true);

            // Existing listeners are removed first so each click opens a single dialog.
            bubble.onClick.RemoveAllListeners();
            bubble.onClick.AddListener(() =>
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

    public void HideTrade()
    {
        _character1TradeBubble.onClick.RemoveAllListeners();
        _character2TradeBubble.onClick.RemoveAllListeners();

        _character1TradeBubble.gameObject.SetActive(false);
        _character2TradeBubble.gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles updating what's displayed for characters.
    /// </summary>
    public void UpdateCharacterDisplay()
    {
        // At most two characters are shown; with three associated characters, the third is
        // skipped.
        for (var i = 0; i < Mathf.Min(_business.businessData.associatedCharacters.Count, 2); ++i)
        {
            var characterData = _business.businessData.associatedCharacters[i];
            var characterImage = (i == 0) ? _character1Image : _character2Image;
            if (_business.isBuilt)
            {
                characterImage.gameObject.SetActive(true);
                // A locked character in a built business still gets an active slot but keeps
                // whatever sprite the image already had.
                if (UserData.current.IsCharacterUnlocked(characterData))
                {
                    characterImage.sprite = characterData.smallSprite;
                    characterImage.preserveAspect = true;
                }
            }
            else
            {
                characterImage.gameObject.SetActive(false);
            }
        }
    }
}
