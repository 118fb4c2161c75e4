/*
 * Shows one card in a card list: its art, name, rarity frame, level and progress toward the next
 * upgrade, and it passes presses back to its owner. Setup with an upgradeable stores the item and
 * the callback, picks sprites by rarity, can subscribe to the item's upgrade event and the current
 * user's liquor and card events, then calls Refresh. Those events either re-run Refresh or
 * recompute the affordability badge. Cleanup, also run from OnDestroy, unsubscribes and clears the
 * stored item.
 */
using System;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardListItem : MonoBehaviour, IDuplicatable
{
    [SerializeField] Image _characterImage;
    [SerializeField] Image _background;
    [SerializeField] Image _titleImage;
    [SerializeField] TextMeshProUGUI _nameText;
    [SerializeField] TextMeshProUGUI _levelText;
    [SerializeField] ProgressBar _progressBar;
    [SerializeField] TextMeshProUGUI _progressText;
    [SerializeField] Sprite _commonBackground;
    [SerializeField] Sprite _commonTitle;
    [SerializeField] Sprite _rareBackground;
    [SerializeField] Sprite _rareTitle;
    [SerializeField] Sprite _epicBackground;
    [SerializeField] Sprite _epicTitle;
    [SerializeField] Image _notification;
    [SerializeField] Image _newNotification;

	/// <summary>
	/// Invoked with the stored item by HandleCardPressed and cleared by Cleanup, so presses after
	/// Cleanup do nothing beyond the sound.
	/// </summary>
	Action<IUpgradeable> _cardPressedCallback;
	IUpgradeable _upgradeable;
	public IUpgradeable upgradeable { get { return _upgradeable; } }

	void OnDestroy()
	{
		Cleanup();
	}

    /// <summary>
    /// With addListeners false no handlers are attached, so the item only updates when Refresh or
    /// OnScreenEnter is called directly. Each call with true attaches the handlers once more.
    /// </summary>
    public void Setup(IUpgradeable upgradeable, Action<IUpgradeable> cardPressedCallback, bool addListeners = true)
    {
		_cardPressedCallback = cardPressedCallback;
		_upgradeable = upgradeable;
		_characterImage.sprite = _upgradeable.GetCardSprite ();
		// Business art is reset to unit scale here, and Refresh also sizes it to 195x195. Other
		// types keep their current scale.
		if (_upgradeable.GetUpgradeableType () == UpgradeableType.Business) {
			_characterImage.rectTransform.localScale = Vector3.one;
		}
		_nameText.text = _upgradeable.GetDisplayName ();

		// Legendary reuses the epic sprites. A rarity not listed here keeps whatever sprites were
		// already set.
		switch (_upgradeable.GetRarity ()) {
		case ItemRarity.Common:
			_background.sprite = _commonBackground;
			_titleImage.sprite = _commonTitle;
			break;
		case ItemRarity.Rare:
			_background.sprite = _rareBackground;
			_titleImage.sprite = _rareTitle;
			break;
		case ItemRarity.Epic:
			_background.sprite = _epicBackground;
			_titleImage.sprite = _epicTitle;
			break;
		case ItemRarity.Legendary:
			_background.sprite = _epicBackground;
			_titleImage.sprite = _epicTitle;
			break;
		}

        // The "new" badge starts hidden, and OnScreenEnter decides whether to show it.
        SetNewNotificationState(false);

        if (addListeners)
        {
            _upgradeable.onUpgraded += HandleUpgraded;
            UserData.current.onLiquorsChanged += HandleLiquorChanged;
            UserData.current.cards.onCardsChanged += HandleCardsChanged;
        }

		Refresh ();
    }

    /// <summary>
    /// Shows static character art only: it stores no callback, attaches no handlers and leaves
    /// _upgradeable as it was, so Refresh uses any item from an earlier Setup.
    /// </summary>
    public void Setup(CharacterData characterData)
    {
        _characterImage.sprite = characterData.cardSprite;
        _nameText.text = characterData.displayName;

        switch (characterData.characterRarity)
        {
            case ItemRarity.Common:
                _background.sprite = _commonBackground;
                _titleImage.sprite = _commonTitle;
                break;
            case ItemRarity.Rare:
                _background.sprite = _rareBackground;
                _titleImage.sprite = _rareTitle;
                break;
            case ItemRarity.Epic:
                _background.sprite = _epicBackground;
                _titleImage.sprite = _epicTitle;
                break;
            case ItemRarity.Legendary:
                _background.sprite = _epicBackground;
                _titleImage.sprite = _epicTitle;
                break;
        }

        Refresh();
    }

    public void OnScreenEnter()
    {
        // The as cast yields null when the item is a business or is unset, and that null is what
        // the badge service receives.
        if (BadgeNotificationService.instance.IsNewCharacter(_upgradeable as Character))
        {
            SetNewNotificationState(true);
        }
        else
        {
            SetNewNotificationState(false);
        }

        Refresh();
    }

	/// <summary>
	/// Only toggles the upgrade badge and does not refresh. Owned cards, liquor and cash must all
	/// cover the next costs. For example, costs of 10 cards and 50 liquor hide the badge when the
	/// player has 12 cards but 40 liquor. When there are no next costs, the badge is left as it
	/// was.
	/// </summary>
	void HandleLiquorChanged(UserData user, double value)
	{
		if (_upgradeable != null) 
		{
			var nextCosts = _upgradeable.GetUpgradeCosts ();
			
			if (nextCosts != null) 
			{
				var cards = _upgradeable.GetNumberOfOwnedCards ();

				var canAfford = nextCosts != null && 
				     cards >= nextCosts.cards && 
				     UserData.current.GetCurrencyQuantity (UserData.Currency.Liquor) >= nextCosts.liquor && 
				     UserData.current.cash >= nextCosts.cash;

				SetNotificationState (canAfford);
			}
		}
	}

    void HandleCardsChanged()
    {
        Refresh();
    }

	void HandleUpgraded(IUpgradeable upgradeable)
	{
		Refresh ();
	}

	public void Cleanup()
	{
		// The null checks let this run even if Setup never ran or the current user is already
		// gone.
		if(_upgradeable != null) _upgradeable.onUpgraded -= HandleUpgraded;
		
		if (UserData.current != null) 
		{
			UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
		}

		_cardPressedCallback = null;
		_upgradeable = null;
	}

    public void Refresh()
    {
        // An inactive item is left unchanged until Refresh runs again while it is active in the
        // hierarchy.
        if (!gameObject.activeInHierarchy) return;

        var numOwnedCards = _upgradeable != null ? _upgradeable.GetNumberOfOwnedCards() : 0;

        if(_upgradeable != null && _upgradeable.GetUpgradeableType() == UpgradeableType.Business) {
            var rectTransform = _characterImage.transform as RectTransform;
            rectTransform.sizeDelta = new Vector2(195, 195);
        }

        var currentLevel = _upgradeable != null ? _upgradeable.GetUpgradeLevel() : 0;

        _levelText.text = string.Format ("{0}", currentLevel);

        if (_upgradeable != null) 
		{
        	var nextCosts = _upgradeable.GetUpgradeCosts ();

        	if(_progressBar != null)
        	{
        		_progressBar.gameObject.SetActive (true);
				// Three owned cards toward a cost of 10 give progress 0.3 and the text "3/10".
				// Owning more than the cost pushes progress above 1. With no costs or a card cost
				// of 0, the bar shows full with "COMPLETE".
				if (nextCosts != null && nextCosts.cards > 0) 
				{
					_progressBar.progress = (float)numOwnedCards / (float)nextCosts.cards;
					_progressText.text = string.Format ("{0}/{1}", numOwnedCards, nextCosts.cards);
				}
				else
				{
					_progressBar.progress = 1f;
					_progressText.text = "COMPLETE";
				}
			}
        } 
		else 
		{
			// With no item bound, the bar and text show zero.
			if (_progressBar != null)
			{
				_progressBar.progress = 0f;
				_progressText.text = "0";
			}
        }
    }

    public void SetNotificationState(bool isVisible)
	{
		if (_notification != null) {
			_notification.gameObject.SetActive (isVisible);
		}
	}

    public void SetNewNotificationState(bool isVisible)
    {
        if (_newNotification != null)
        {
            _newNotification.gameObject.SetActive(isVisible);
        }
    }

    public void HandleCardPressed()
    {
        // The menu sound plays on every press, even when no callback is set.
        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset);

        if (_cardPressedCallback != null)
        {
            _cardPressedCallback(_upgradeable);
        }
    }

	public string GetDisplayName ()
	{
		if (_upgradeable != null)
		{
			return _upgradeable.GetDisplayName ();
		}

		return string.Empty;
	}

	/// <summary>
	/// Always returns true, so a duplicate can be requested at any time.
	/// </summary>
	public bool IsReadyToDuplicate ()
	{
		return true;
	}

	public GameObject CreateVisualDuplicate ()
	{
        // The copy keeps every visual child, but its CardListItem is removed, so it has no
        // handlers or callback. Unity's Destroy only takes effect at the end of the frame.
        var instance = GameObject.Instantiate(gameObject);
        var cardListItem = instance.GetComponent<CardListItem>();
        GameObject.Destroy(cardListItem);

        return instance;
	}
}
