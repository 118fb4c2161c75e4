/*
 * Fills a character card in the trade dialog. Setup looks up the character definition and the
 * player's character from the card type, then sets the portrait, upper-cased name, rarity backing,
 * rarity label and an icon for what the character boosts. It then refreshes, subscribes to
 * character upgrades and the user's liquor and card events, and sets the localized "you have"
 * label. SetQuantity prints the amount rounded to whole units.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fluidity.App.StateManagement;

public class TradableCharacterCardDisplay : NonInteractableCharacterCardDisplay, ICardDisplay, ITradableCardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _quantityText;
    [SerializeField] private TextMeshProUGUI _youHaveText;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        // If the data is not CardData, the as cast gives null and the next line throws a
        // NullReferenceException.
        var cardData = cardDisplayData as CardData;

        _characterData = Singleton<DataManager>.instance.GetCharacterDataFromCardType(cardData.cardType);
        _character = UserData.current.GetCharacterFromCharacterData(_characterData);
        _characterImage.sprite = _characterData.cardSprite;
        _nameText.text = _characterData.displayName.ToUpper();
        _cardBackingImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(_characterData.characterRarity);
        _rarityText.text = Singleton<DataManager>.instance.uiLocalizationSettings.GetRarityString(_characterData.characterRarity);

        // Tap power and all-business influence use shared icons from the core configuration.
        // Single-business influence uses that business's icon and keeps the previous sprite when
        // no business is set. Any other value leaves the image unchanged.
        switch (_characterData.businessInfluence)
        {
            case BusinessInfluence.TapPower:               
                _upgradeTypeImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.fuckOffIcon.asset;
                break;
            case BusinessInfluence.One:
                if (_character.characterData.upgradeBusinessData != null)
                    _upgradeTypeImage.sprite = _character.characterData.upgradeBusinessData.iconSprite;
                break;
            case BusinessInfluence.All:               
                _upgradeTypeImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.allBusinessesIconLarge.asset;
                break;
        }

        Refresh();
        // This handler is attached after the first Refresh, so it only reacts to later upgrades.
        _character.onUpgraded += HandleCharacterUpgraded;

        UserData.current.onLiquorsChanged += HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
        _youHaveText.text = Singleton<DataManager>.instance.uiLocalizationSettings.tradeDialogYouHaveText.GetLocalized();
    }

    #endregion

    #region ITradableCardDisplay

    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }

    #endregion
}
