/*
 * Store card that shows a seasonal crate's contents and opens a purchase confirmation dialog when
 * pressed. Setup stores the crate and a callback, then calls Refresh. Refresh writes the cash,
 * liquor, card count, name and price texts. It then fills the serialized slot array in a fixed
 * order: rare then common character unlocks, one epic and up to two rare cards or businesses, then
 * further epic cards and businesses, and it blanks whatever is left. Refresh ends by updating the
 * affordability icon, and OnScreenEnter repeats it, so Setup must run before either.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EpicTrunkCard : MonoBehaviour, IStoreTrunkCardDisplay
{
    /// <summary>
    /// One display slot: a head image drawn over a card backing image, plus an optional new badge.
    /// </summary>
    [Serializable]
    private class UnlockableContent
    {
        [SerializeField]
        private Image _headSprite;
        [SerializeField]
        private Image _cardSprite;
        [SerializeField]
        private Image _newSprite;

        /// <summary>
        /// A null sprite hides its image but leaves the old sprite in place, so a later call with a
        /// non-null sprite shows the slot again. The new badge is toggled only when one is assigned
        /// in the inspector.
        /// </summary>
        public void Setup(Sprite headSprite, Sprite cardSprite, bool showNew)
        {
            _headSprite.gameObject.SetActive(headSprite != null);
            if (headSprite != null)
                _headSprite.sprite = headSprite;

            _cardSprite.gameObject.SetActive(cardSprite != null);
            if (cardSprite != null)
                _cardSprite.sprite = cardSprite;

            if (_newSprite != null)
                _newSprite.gameObject.SetActive(showNew);
        }
    }

    [SerializeField]
    private TextMeshProUGUI _trunkNameText = null;
    [SerializeField]
    private TextMeshProUGUI _cardQuantityText = null;
    [SerializeField]
    private TextMeshProUGUI _cashQuantityText = null;
    [SerializeField]
    private TextMeshProUGUI _liquorQuantityText = null;
    /// <summary>
    /// The slot count comes from this array's length. Refresh fills slots from index 0 upward and
    /// blanks any it does not use.
    /// </summary>
    [SerializeField]
    private UnlockableContent[] _unlockables = null;
    [SerializeField]
    private GameObject _unlockFrame = null;
    [SerializeField]
    private TextMeshProUGUI _chanceText = null;
    [SerializeField]
    private TextMeshProUGUI _trunkCostText = null;
    [SerializeField]
    private GameObject _notificationIcon = null;

    /// <summary>
    /// Null until Setup runs. CompareCrateData and GetCrateData check for null, but Refresh
    /// dereferences it directly.
    /// </summary>
    private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData = null;
    private Action<CrateData> _callback;

    public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
    {
        _seasonalStoreCrateData = crate;
        _callback = callback;
        Refresh();
    }

    public void Refresh()
    {
        double unformattedCashAmount = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate();
        string cashString = FormattingUtilities.GetFormattedNumber(unformattedCashAmount, false);
        _cashQuantityText.text = string.Format("Up to {0}", cashString);

        int cardQuantity = _seasonalStoreCrateData.crateData.numberOfRewards;
        _cardQuantityText.text = string.Format("x{0}", cardQuantity);

        _trunkNameText.text = _seasonalStoreCrateData.crateData.displayName;
        _trunkCostText.text = _seasonalStoreCrateData.purchasePrice.ToString();

        int maxLiquorAmount = 0;
        int maxCardAmount = 0;
        maxLiquorAmount = _seasonalStoreCrateData.crateData.GetMaxLiquor();
        // A maximum of zero or less shows a bare 0 instead of the Up to text.
        if (maxLiquorAmount > 0)
        {
            _liquorQuantityText.text = string.Format("Up to {0}!", maxLiquorAmount);
        }
        else
        {
            _liquorQuantityText.text = "0";
        }

        // This overwrites the x-count text written to the same field above, so the label ends up
        // showing the maximum card amount.
        maxCardAmount = _seasonalStoreCrateData.crateData.GetMaxCards();
        if (maxCardAmount > 0)
        {
            _cardQuantityText.text = string.Format("Up to {0}!", maxCardAmount);
        }
        else
        {
            _cardQuantityText.text = "0";
        }

        // j walks slot indices and start is the slot where a pass began, so j - start indexes that
        // pass's source list. itemAdded tells each fallback pass whether its primary pass placed
        // anything.
        int j;
        int start;
        int collectiblesAdded = 0;
        int epicCardsShown = 0;
        int epicBusinessesShown = 0;
        int rareCardsShown = 0;
        int rareBusinessesShown = 0;
        bool itemAdded = false;

        // Fills slots with every rare character unlock, up to the slot count, using the unlock
        // backing and showing the new badge. For example, 2 unlocks and 5 slots fill slots 0 and
        // 1.
        var epicUnlocks = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Rare);
        for (j = collectiblesAdded; j < _unlockables.Length; j++)
        {
            if (j < epicUnlocks.Count)
            {
                _unlockables[j].Setup(epicUnlocks[j].headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                collectiblesAdded++;
                itemAdded = true;
            }
        }

        // Runs only when no rare unlock was placed and a slot is free. The break places at most
        // one random rare unlock. An empty list places nothing, because j - start only grows from
        // 0.
        if (!itemAdded && collectiblesAdded < _unlockables.Length)
        {
            var epicUnlockDrop = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Rare);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < epicUnlockDrop.Count)
                {
                    _unlockables[j].Setup(epicUnlockDrop[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    collectiblesAdded++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // Repeats the same two-step pattern for common unlocks, appending them after whatever the
        // rare passes placed.
        itemAdded = false;
        if (collectiblesAdded < _unlockables.Length)
        {
            epicUnlocks = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Common);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < epicUnlocks.Count)
                {
                    _unlockables[j].Setup(epicUnlocks[j - start].headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    collectiblesAdded++;
                    itemAdded = true;
                }
            }
        }

        if (!itemAdded && collectiblesAdded < _unlockables.Length)
        {
            var epicUnlockDrop = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Common);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < epicUnlockDrop.Count)
                {
                    _unlockables[j].Setup(epicUnlockDrop[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.characterUnlockCardBacking, true);
                    collectiblesAdded++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // From here on, slots carry no new badge. One random epic character card is placed, or
        // failing that one epic business icon. Each placement is counted so the final epic passes
        // can skip it.
        itemAdded = false;
        if (collectiblesAdded < _unlockables.Length)
        {
            var randomCards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < randomCards.Count)
                {
                    _unlockables[j].Setup(randomCards[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Epic), false);
                    collectiblesAdded++;
                    epicCardsShown++;
                    itemAdded = true;
                    break;
                }
            }
        }

        if (!itemAdded && collectiblesAdded < _unlockables.Length)
        {
            var randomBusinesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < randomBusinesses.Count)
                {
                    _unlockables[j].Setup(randomBusinesses[j - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Epic), false);
                    collectiblesAdded++;
                    epicBusinessesShown++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // Rares
        itemAdded = false;
        // Places one random rare card, or failing that one rare business. A card's backing follows
        // its own characterRarity rather than a fixed rarity.
        if (collectiblesAdded < _unlockables.Length)
        {
            var randomCards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Rare);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < randomCards.Count)
                {
                    _unlockables[j].Setup(randomCards[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCards[j - start].Key.characterRarity), false);
                    collectiblesAdded++;
                    rareCardsShown++;
                    itemAdded = true;
                    break;
                }
            }
        }

        if (!itemAdded && collectiblesAdded < _unlockables.Length)
        {
            var randomBusinesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Rare);
            for (j = collectiblesAdded, start = collectiblesAdded; j < _unlockables.Length; j++)
            {
                if (j - start < randomBusinesses.Count)
                {
                    _unlockables[j].Setup(randomBusinesses[j - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Rare), false);
                    collectiblesAdded++;
                    rareBusinessesShown++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // Places a second rare card. start is pulled back by rareCardsShown so that the first
        // index read skips entries already used. For example, 3 slots filled and 1 rare card shown
        // give start 2, j 3 and index 1.
        itemAdded = false;
        if (collectiblesAdded < _unlockables.Length)
        {
            var randomCards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Rare);
            for (j = collectiblesAdded, start = collectiblesAdded - rareCardsShown; j < _unlockables.Length; j++)
            {
                if (j - start < randomCards.Count)
                {
                    _unlockables[j].Setup(randomCards[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCards[j - start].Key.characterRarity), false);
                    collectiblesAdded++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // If no second rare card was placed, a rare business goes here instead, skipping as many
        // business entries as the earlier rare business pass placed.
        if (!itemAdded && collectiblesAdded < _unlockables.Length)
        {
            var randomBusinesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Rare);
            for (j = collectiblesAdded, start = collectiblesAdded - rareBusinessesShown; j < _unlockables.Length; j++)
            {
                if (j - start < randomBusinesses.Count)
                {
                    _unlockables[j].Setup(randomBusinesses[j - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Rare), false);
                    collectiblesAdded++;
                    itemAdded = true;
                    break;
                }
            }
        }

        // Epics
        itemAdded = false;
        // This pass has no break, so it fills every remaining slot with epic cards, starting after
        // the epicCardsShown entries, until the list runs out.
        if (collectiblesAdded < _unlockables.Length)
        {
            var randomCards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
            for (j = collectiblesAdded, start = collectiblesAdded - epicCardsShown; j < _unlockables.Length; j++)
            {
                if (j - start < randomCards.Count)
                {
                    _unlockables[j].Setup(randomCards[j - start].Key.headSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(randomCards[j - start].Key.characterRarity), false);
                    collectiblesAdded++;
                }
            }
        }
        // Runs whether or not epic cards were placed. It fills the remaining slots with epic
        // business icons after the epicBusinessesShown entries, and these use the common backing.
        if (collectiblesAdded < _unlockables.Length)
        {
            var randomBusinesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
            for (j = collectiblesAdded, start = collectiblesAdded - epicBusinessesShown; j < _unlockables.Length; j++)
            {
                if (j - start < randomBusinesses.Count)
                {
                    _unlockables[j].Setup(randomBusinesses[j - start].Key.smallIconSprite, DataManager.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Common), false);
                    collectiblesAdded++;
                }
            }
        }

        // Leftover slots are blanked, which hides both images and the badge.
        if (collectiblesAdded < _unlockables.Length)
        {
            for (j = collectiblesAdded; j < _unlockables.Length; j++)
            {
                _unlockables[j].Setup(null, null, false);
            }
        }
        // The frame and chance text appear only when at least one slot was filled. Both are
        // changed only if the frame is assigned.
        if (collectiblesAdded == 0)
        {
            if (null != _unlockFrame)
            {
                _unlockFrame.SetActive(false);
                _chanceText.gameObject.SetActive(false);
            }
        }
        else
        {
            if (null != _unlockFrame)
            {
                _unlockFrame.SetActive(true);
                _chanceText.gameObject.SetActive(true);
            }
        }

        UpdateNotifications();
    }

    public void UpdateNotifications()
    {
        // The icon is optional. When present, it is shown exactly when the current user can afford
        // this crate.
        if (_notificationIcon != null)
        {
            bool hasCoinsForNotification = _seasonalStoreCrateData.CanAfford(UserData.current);
            _notificationIcon.SetActive(hasCoinsForNotification);
        }
    }

    /// <summary>
    /// Returns false before Setup. Otherwise returns whether the stored crate's CrateData equals
    /// the given one.
    /// </summary>
    public bool CompareCrateData(CrateData crateData)
    {
        if (_seasonalStoreCrateData == null)
            return false;

        return _seasonalStoreCrateData.crateData == crateData;
    }

    public CrateData GetCrateData()
    {
        return _seasonalStoreCrateData != null ? _seasonalStoreCrateData.crateData : null;
    }

    public void OnCardPressed()
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
        // The dialog opens asynchronously. The lambda reads the fields once the dialog is ready
        // and passes it the stored crate and the callback received in Setup.
        ScreenManager.instance.ShowDialogAsync<TrunkConfirmDialog>("TrunkConfirmDialog", true, false, (dialog) =>
        {
            dialog.Setup(_seasonalStoreCrateData, _callback);
        });
    }

    /// <summary>
    /// Re-renders on screen entry so the texts, slots and affordability icon reflect the current
    /// data.
    /// </summary>
    public void OnScreenEnter()
    {
        Refresh();
    }

    #region IStoreTrunkCardDisplay Interface
    /// <summary>
    /// Explicit interface members that expose this component's own GameObject and Transform.
    /// </summary>
    GameObject IStoreTrunkCardDisplay.gameObject { get { return gameObject; } }

    Transform IStoreTrunkCardDisplay.transform { get { return transform; } }

    #endregion
}
