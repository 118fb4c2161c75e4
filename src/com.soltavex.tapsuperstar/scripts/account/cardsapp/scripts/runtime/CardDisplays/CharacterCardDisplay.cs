/*
 * Shows one character as a card: its art, name, rarity, card backing, upgrade-type icon, level and
 * progress toward the next upgrade. Setup resolves the player's Character from the CharacterData,
 * fills the static visuals and then subscribes to upgrade, liquor and card-count events. Each
 * event recomputes the progress bar and the affordable badge. Cleanup must undo those
 * subscriptions before the card is discarded or set up again. A press plays a sound and passes the
 * character to one listener.
 */
using System;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
public class CharacterCardDisplay : MonoBehaviour, ICardPressedHandler<Character>, ICardDisplay, IDuplicatable
{
    #region Fields

    [SerializeField] protected Image _cardBackingImage;
    [SerializeField] protected TextMeshProUGUI _nameText;
    [SerializeField] protected TextMeshProUGUI _rarityText;
    [SerializeField] protected GameObject _newBadge;
    [SerializeField] protected GameObject _affordableBadge;
    [SerializeField] protected Image _characterImage;
    [SerializeField] protected TextMeshProUGUI _levelText;
    /// <summary>
    /// Lets Unity load values that were saved under the field name given in the attribute, so
    /// existing references to this slider survive the rename.
    /// </summary>
    [FormerlySerializedAs("_cardCoundProgressBar")]
    [SerializeField] protected Slider _cardCountProgressBar;
    [SerializeField] protected TextMeshProUGUI _cardCountText;
    [SerializeField] protected Image _upgradeTypeImage;

    #endregion

    #region Variables

    protected Character _character;
    public Character character { get { return _character; } }
    protected CharacterData _characterData;
    protected Action<Character> _onCardPressed;

    #endregion

    #region ICardDisplay

    /// <summary>
    /// If the data is not a CharacterData, the as-cast yields null and the lines below throw.
    /// Calling Setup twice without Cleanup in between adds each event handler twice.
    /// </summary>
    public virtual void Setup(ICardDisplayData cardDisplayData)
    {
        _characterData = cardDisplayData as CharacterData;
        _character = UserData.current.GetCharacterFromCharacterData(_characterData);

        _characterImage.sprite = _characterData.cardSprite;
        _nameText.text = _characterData.displayName.ToUpper();
        _cardBackingImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(_characterData.characterRarity);
        _rarityText.text = Singleton<DataManager>.instance.uiLocalizationSettings.GetRarityString(_characterData.characterRarity);

        // The upgrade icon depends on what the character influences. For One, the icon is set only
        // when upgrade business data exists. Any other value leaves the sprite as it was in the
        // prefab.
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

        // The affordable badge starts hidden here and is only recomputed when one of the
        // subscribed events fires.
        SetAffordableNotificationState(false);
        Refresh();
        _character.onUpgraded += HandleCharacterUpgraded;

        UserData.current.onLiquorsChanged += HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
    }

    /// <summary>
    /// The null checks let Cleanup run safely on a card that was never set up, or after the user
    /// data has been cleared.
    /// </summary>
    public virtual void Cleanup()
    {
        if (_character != null)
        {
            _character.onUpgraded -= HandleCharacterUpgraded;
        }

        if (UserData.current != null)
        {
            UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
        }
    }

    public virtual void Refresh()
    {
        UpdateCardCountWidget();
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
        _affordableBadge.SetActive(state);
    }

    public virtual void SetNewNotificationState(bool state)
    {
        _newBadge.SetActive(state);
    }

    /// <summary>
    /// Refreshing here updates a card whose count widget was skipped while it was inactive.
    /// </summary>
    public virtual void OnScreenEnter()
    {
        UpdateNewNotificationState();
        Refresh();
    }

    public virtual ItemRarity GetCardRarity()
    {
        return _characterData.characterRarity;
    }

    public virtual CardData GetCardData()
    {
        return _characterData.upgradeCardData;
    }

    #endregion

    #region IDuplicatable

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    /// <summary>
    /// Clones the whole GameObject and then removes the card component from the copy, so the copy
    /// keeps the visuals but has no behaviour or event subscriptions. Unity's Destroy takes effect
    /// at the end of the frame, not right away.
    /// </summary>
    public GameObject CreateVisualDuplicate()
    {
        var instance = GameObject.Instantiate(this.gameObject);
        var cardDisplay = instance.GetComponent<ICardDisplay>();
        GameObject.Destroy(cardDisplay as Component);

        return instance;
    }

    #endregion

    #region ICardPressedCallback

    /// <summary>
    /// Only one listener is kept, and each call replaces the one before it.
    /// </summary>
    public virtual void SetCardPressedListener(Action<Character> onCardPressed)
    {
        _onCardPressed = onCardPressed;
    }

    #endregion

    #region ICardPressedHandler

    /// <summary>
    /// The sound plays even when no listener is set.
    /// </summary>
    public virtual void HandleCardPressed()
    {
        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset);

        if (_onCardPressed != null)
        {
            _onCardPressed(_character);
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Does nothing before Setup or while the object is inactive. Example: with 3 owned cards and
    /// an upgrade that costs 10 cards, the bar is set to 0.3 and the text to "3/10". With no costs,
    /// or a card cost of 0, the bar is full and the localized "complete" text is shown.
    /// </summary>
    protected void UpdateCardCountWidget()
    {
        if (_character == null || !gameObject.activeInHierarchy) return;

        int numOwnedCards = _character.GetNumberOfOwnedCards();
        int nextLevel = _character.level;

        _levelText.text = nextLevel.ToString();

        UpgradeCosts upgradeCosts = _character.GetUpgradeCosts();
        if (upgradeCosts != null && upgradeCosts.cards > 0)
        {
            _cardCountProgressBar.value = (float)numOwnedCards / upgradeCosts.cards;
            _cardCountText.text = string.Format("{0}/{1}", numOwnedCards, upgradeCosts.cards);
        }
        else
        {
            _cardCountProgressBar.value = 1;
            _cardCountText.text = Singleton<DataManager>.instance.uiLocalizationSettings.complete.GetLocalized();
        }
    }

    protected void UpdateNewNotificationState()
    {
        if (BadgeNotificationService.instance.IsNewCharacter(_character))
        {
            SetNewNotificationState(true);
        }
        else
        {
            SetNewNotificationState(false);
        }
    }

    /// <summary>
    /// The badge is shown only when costs exist and the player has enough of all three: cards,
    /// liquor and cash. Example: with 10 cards owned against a cost of 10 but 40 liquor against a
    /// cost of 50, the badge stays hidden.
    /// </summary>
    protected void UpdateAffordableNotificationState()
    {
        int numOwnedCards = _character.GetNumberOfOwnedCards();
        double liquor = UserData.current.GetCurrencyQuantity(UserData.Currency.Liquor);
        double cash = UserData.current.GetCurrencyQuantity(UserData.Currency.Cash);

        UpgradeCosts nextCosts = _character.GetUpgradeCosts();
        bool canAfford = nextCosts != null && numOwnedCards >= nextCosts.cards && liquor >= nextCosts.liquor && cash >= nextCosts.cash;
        SetAffordableNotificationState(canAfford);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// All three event handlers do the same recomputation, because upgrades, liquor and card counts
    /// all feed into progress and affordability.
    /// </summary>
    protected void HandleCharacterUpgraded(IUpgradeable character)
    {
        UpdateCardCountWidget();
        UpdateAffordableNotificationState();
    }

    protected void HandleLiquorChanged(UserData user, double value)
    {
        UpdateCardCountWidget();
        UpdateAffordableNotificationState();
    }

    protected void HandleCardsChanged()
    {
        UpdateCardCountWidget();
        UpdateAffordableNotificationState();
    }
    #endregion
}
