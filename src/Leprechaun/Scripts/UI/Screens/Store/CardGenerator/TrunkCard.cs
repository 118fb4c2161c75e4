/*
 * Displays one seasonal store crate as a card. Setup stores the crate entry and a purchase
 * callback. Refresh then writes the price, reward ranges and artwork from the crate data, and
 * fills a row of preview slots in a fixed priority order. It tracks the number of filled slots in
 * count so each later tier starts at the first free slot, and blanks any slots left over.
 * OnScreenEnter re-runs Refresh, and UpdateNotifications toggles an affordability marker; both
 * rely on Setup having stored a crate first. Pressing the card opens a TrunkConfirmDialog that is
 * handed the same crate and callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class TrunkCard : MonoBehaviour, IStoreTrunkCardDisplay 
{
	[SerializeField]
	private Image _background;

	[SerializeField]
	private TextMeshProUGUI _cardQuantityText;

	[SerializeField]
	private TextMeshProUGUI _cashQuantityText;

	[SerializeField]
	private TextMeshProUGUI _liquorQuantityText;

	/// <summary>
	/// Preview slots in display order; the array length caps how many rewards Refresh can show.
	/// </summary>
	[SerializeField]
	private UnlockableContent[] _unlockables;

	/// <summary>
	/// Optional; Refresh checks it for null before toggling it, and toggles _chanceText along with
	/// it.
	/// </summary>
	[SerializeField]
	private GameObject _unlockFrame;

	[SerializeField]
	private TextMeshProUGUI _chanceText;
	[SerializeField]
	private TextMeshProUGUI _cardName;

	[SerializeField]
	private Image _frameBackground;
	[SerializeField]
	private Image _trunkImage;

	[SerializeField]
	private TextMeshProUGUI _currencyText;
	[SerializeField]
	private Image _currencyImage;

    /// <summary>
    /// Optional; UpdateNotifications skips the affordability marker when it is unassigned.
    /// </summary>
    [SerializeField]
    private Image _notificationImage;

	/// <summary>
	/// Set only by Setup. Refresh and UpdateNotifications dereference it without a null check, so
	/// Setup must run before either is called.
	/// </summary>
	private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData = null;
	/// <summary>
	/// Never invoked by this card; OnCardPressed forwards it to the confirm dialog.
	/// </summary>
	private System.Action<CrateData> _callback = null;

	/// <summary>
	/// Stores the crate and callback, then renders at once, so the card is filled as soon as it is
	/// set up.
	/// </summary>
	public void Setup(SeasonData.SeasonalStoreCrateData crate, System.Action<CrateData> callback)
	{
		_seasonalStoreCrateData = crate;
		_callback = callback;

		this.Refresh ();
	}

	public void Refresh()
	{
        // Evaluate(null, false) yields the crate's top cash reward, which is formatted and shown
        // as "Up to X".
        double maxCashValue = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate(null, false);
		string maxCashText = FormattingUtilities.GetFormattedNumber(maxCashValue, false, true, 2);

		_cashQuantityText.text = string.Format("Up to {0}", maxCashText);


		int maxCards = _seasonalStoreCrateData.crateData.numberOfRewards;
		_cardQuantityText.text = string.Format("x{0}", maxCards);
		// Backing, card frame and trunk icon are looked up from config by the crate's type and
		// chestArt.
		_background.sprite = DataManager.instance.storeConfigurationData.GetTrunkPanelBackingFromTrunkType(_seasonalStoreCrateData.crateData.crateType);
		_cardName.text = _seasonalStoreCrateData.crateData.displayName;
		_frameBackground.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateType(this._seasonalStoreCrateData.crateData.crateType);
		_trunkImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_seasonalStoreCrateData.crateData.chestArt, true);

		_currencyText.text = _seasonalStoreCrateData.purchasePrice.ToString();

		// For USD the currency icon is hidden and the price gets a dollar prefix, so a price of 5
		// shows as "$5". Other currencies show the matching icon from config.
		if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.USD)
		{
			_currencyImage.gameObject.SetActive(false);
			_currencyText.text = "$" + _currencyText.text;
		}
		else
		{
			_currencyImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_seasonalStoreCrateData.purchaseCurrency);
		}

		int maxLiquor = 0;
		int maxCardReward = 0;

		maxLiquor = _seasonalStoreCrateData.crateData.GetMaxLiquor();
		// A positive maximum shows as "Up to N!", for example "Up to 3!"; zero or less shows a
		// plain "0".
		if (maxLiquor > 0)
		{
			_liquorQuantityText.text = string.Format("Up to {0}!", maxLiquor);
		}
		else
		{
			_liquorQuantityText.text = "0";
		}

		// This writes the same text field as the "x{n}" line above, so the GetMaxCards value is
		// the one left showing.
		maxCardReward = _seasonalStoreCrateData.crateData.GetMaxCards();
		if (maxCardReward > 0)
		{
			_cardQuantityText.text = string.Format("Up to {0}!", maxCardReward);
		}
		else
		{
			_cardQuantityText.text = "0";
		}

		// count is both the number of slots filled so far and the index of the next free slot;
		// every block below starts from it. start lets a block read its own list from zero: slot
		// iterator shows list[iterator - start].
		int iterator;
		int start;
		int count = 0;
		int epicCharacterCardsShown = 0;
		int epicBusinessCardsShown = 0;
		bool hasContent = false;

		// Unlock tier, drawn with the unlock backing and the "new" badge. It first shows every
		// guaranteed Rare character unlock, up to the slot count. Only if that finds none does it
		// try one random Rare unlock, then all guaranteed Common unlocks, then one random Common
		// unlock. The first source that has anything ends the tier.
		IList<CharacterData> characterContent = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Rare);
		for (iterator = count; iterator < _unlockables.Length; ++iterator)
		{
			if (iterator < characterContent.Count)
			{
				_unlockables[iterator].Setup(characterContent[iterator].headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
				++count;
				hasContent = true;
			}
		}

        if (!hasContent && count < _unlockables.Length)
        {
            IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Rare);
            // Because iterator starts at start, the first pass reads list index 0. An empty list
            // matches on no pass; otherwise the break after one fill means a block of this shape
            // shows at most the list's first entry.
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

        if (!hasContent && count < _unlockables.Length)
        {
            characterContent = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Common);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < characterContent.Count)
                {
                    _unlockables[iterator].Setup(characterContent[iterator - start].headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    ++count;
                    hasContent = true;
                }
            }
        }

        if (!hasContent && count < _unlockables.Length)
        {
			IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Common);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

		// Reset so that each rarity tier below gets its own character-then-business fallback.
		hasContent = false;

        // Epic tier: shows one random Epic character card with the Epic backing, or else one Epic
        // business. The counters record which one was shown, so the fill-up blocks later can skip
        // it.
        if (count < _unlockables.Length)
        {
            IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Epic), false);
                    ++count;
                    ++epicCharacterCardsShown;
                    hasContent = true;
                    break;
                }
            }
        }

        if (!hasContent && count < _unlockables.Length)
        {
            IList<KeyValuePair<BusinessData, double>> randomBusinessContent = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomBusinessContent.Count)
                {
                    _unlockables[iterator].Setup(randomBusinessContent[iterator - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Epic), false);
                    ++count;
                    ++epicBusinessCardsShown;
                    hasContent = true;
                    break;
                }
            }
        }

		hasContent = false;

        // Rare tier: shows one Rare character card backed by that character's own rarity, or else
        // one Rare business with the Rare backing.
        if (count < _unlockables.Length)
        {
            IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Rare);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCharacterContent[iterator - start].Key.characterRarity), false);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

        if (!hasContent && count < _unlockables.Length)
        {
            IList<KeyValuePair<BusinessData, double>> randomBusinessContent = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Rare);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomBusinessContent.Count)
                {
                    _unlockables[iterator].Setup(randomBusinessContent[iterator - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Rare), false);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

		hasContent = false;

        // Common tier: shows one Common character card backed by its own rarity, or else one
        // Common business with the Common backing.
        if (count < _unlockables.Length)
        {
            IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Common);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCharacterContent[iterator - start].Key.characterRarity), false);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

        if (!hasContent && count < _unlockables.Length)
        {
            IList<KeyValuePair<BusinessData, double>> randomBusinessContent = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Common);
            for (iterator = count, start = count; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomBusinessContent.Count)
                {
                    _unlockables[iterator].Setup(randomBusinessContent[iterator - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Common), false);
                    ++count;
                    hasContent = true;
                    break;
                }
            }
        }

		hasContent = false;

        // Fill-up: remaining slots take further Epic character cards, skipping those already
        // shown. With count 3 and one Epic character shown, start is 2, so slot 3 reads list index
        // 1. There is no break here, so filling goes on until the list or the slots run out.
        if (count < _unlockables.Length)
        {
            IList<KeyValuePair<CharacterData, double>> randomCharacterContent = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
            for (iterator = count, start = count - epicCharacterCardsShown; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomCharacterContent.Count)
                {
                    _unlockables[iterator].Setup(randomCharacterContent[iterator - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCharacterContent[iterator - start].Key.characterRarity), false);
                    ++count;
                }
            }
        }

        // Same fill-up for Epic businesses, with the list offset past the epicBusinessCardsShown
        // entries.
        if (count < _unlockables.Length)
        {
            IList<KeyValuePair<BusinessData, double>> randomBusinessContent = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
            for (iterator = count, start = count - epicBusinessCardsShown; iterator < _unlockables.Length; ++iterator)
            {
                if (iterator - start < randomBusinessContent.Count)
                {
                    _unlockables[iterator].Setup(randomBusinessContent[iterator - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Common), false);
                    ++count;
                }
            }
        }

		// Null sprites hide both images and the badge in unused slots, so content from an earlier
		// Refresh does not linger.
		if (count < _unlockables.Length)
		{
			for(iterator = count; iterator < _unlockables.Length; ++iterator)
			{
				_unlockables[iterator].Setup(null, null, false);
			}
		}

		// The frame and chance text show only when at least one slot was filled. _chanceText must
		// be assigned whenever _unlockFrame is, since it is toggled without its own check.
		if (count == 0)
		{
			if (null != _unlockFrame)
			{
				_unlockFrame.SetActive(false);
				_chanceText.gameObject.SetActive(false);
			}
		}
		else if (null != _unlockFrame)
		{
			_unlockFrame.SetActive(true);
			_chanceText.gameObject.SetActive(true);
        }
        
        UpdateNotifications();
    }

    /// <summary>
    /// Shows the marker when CanAfford reports that UserData.current can pay for the crate; nothing
    /// happens when the marker is unassigned.
    /// </summary>
    public void UpdateNotifications()
    {
        if (this._notificationImage != null)
        {
            bool canAfford = this._seasonalStoreCrateData.CanAfford(UserData.current);
            this._notificationImage.gameObject.SetActive(canAfford);
        }
    }

    /// <summary>
    /// Re-renders on entry, so prices, rewards and the affordability marker reflect the current
    /// data.
    /// </summary>
    public void OnScreenEnter()
	{
		Refresh ();
	}

	/// <summary>
	/// Returns false before Setup has stored a crate; otherwise it compares the stored crate data
	/// with the given one using ==.
	/// </summary>
	public bool CompareCrateData(CrateData crateData)
	{
		return _seasonalStoreCrateData != null && _seasonalStoreCrateData.crateData == crateData;
	}

	/// <summary>
	/// Returns null until Setup has stored a crate.
	/// </summary>
	public CrateData GetCrateData()
	{
		return _seasonalStoreCrateData != null ? _seasonalStoreCrateData.crateData : null;
	}

	/// <summary>
	/// Plays the menu sound, then opens the confirm dialog asynchronously. The dialog is set up in
	/// the completion lambda with this card's crate and the callback given to Setup.
	/// </summary>
	public void OnCardPressed()
	{
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
		ScreenManager.instance.ShowDialogAsync<TrunkConfirmDialog>("TrunkConfirmDialog", true, false, dialog => 
			{
				dialog.Setup(this._seasonalStoreCrateData, this._callback);
			});
	}

    /// <summary>
    /// One preview slot: a head or icon image, a card backing and an optional "new" badge.
    /// </summary>
    [System.Serializable]
    private class UnlockableContent
    {
        [SerializeField]
        private Image _headSprite;
        [SerializeField]
        private Image _cardSprite;
        [SerializeField]
        private Image _newSprite;

		/// <summary>
		/// Each image is active only when its sprite is non-null. A null sprite leaves the previous
		/// sprite assigned but hidden. The badge is left alone when it is unassigned.
		/// </summary>
		public void Setup(Sprite headSprite, Sprite cardSprite, bool showNew)
        {
			_headSprite.gameObject.SetActive(headSprite != null);
            if (headSprite != null)
            {
                this._headSprite.sprite = headSprite;
            }

			_cardSprite.gameObject.SetActive(cardSprite != null);
            if (cardSprite != null)
            {
                this._cardSprite.sprite = cardSprite;
            }

            if (_newSprite != null)
            {
                _newSprite.gameObject.SetActive(showNew);
            }
        }
    }
}
