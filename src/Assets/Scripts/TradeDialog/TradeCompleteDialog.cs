/*
 * Shows what a finished trade gave the player and completes the trade when the dialog closes.
 * Initialize creates the display list, so it must run before OnClosed. It adds exactly one row,
 * choosing in priority order: a crate, then a card whose prefab is picked by upgradeable type,
 * then currency. AddTradeItem instantiates a prefab, sets it up, parents it and records it.
 * OnClosed tells TradeService to complete the trade, cleans up every recorded display, clears the
 * trade data and then runs the base close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Shared;

public class TradeCompleteDialog : DialogBase
{
    [SerializeField]
    private TMPro.TextMeshProUGUI _title = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _okButtonText = null;

    [SerializeField]
    private GameObject _currencyTradeItemPrefab = null;

    [SerializeField]
    private GameObject _crateTradeItemPrefab = null;

    [SerializeField]
    private Transform _tradeItemContainer = null;    

    [SerializeField]
    private List<UpgradeablePrefab> _upgradeableTradeItemPrefabs = new List<UpgradeablePrefab>();
    private List<ICardDisplay> _cardDiplays = null;
    private TradeData _tradeData = null;

    public void Initialize(TradeData tradeData)
    {
        _cardDiplays = new List<ICardDisplay>();

        _tradeData = tradeData;        

        _title.text = UILocalizationSettings.main.tradeCompleteDialogTitleText.GetLocalized();
        _okButtonText.text = UILocalizationSettings.main.tradeCompleteDialogOKButtonText.GetLocalized();

        // A crate takes precedence over a card, and a card over currency, so a TradeData with
        // several gives set shows only the first.
        if (tradeData.givesCrateData != null)
        {
            AddTradeItem(_crateTradeItemPrefab, tradeData.givesQuantity, tradeData.givesCrateData);
        }
        else if (tradeData.givesCardData)
        {
            // if giving a character card, show that card; if giving a business card, show that card
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeForFromCardType(tradeData.givesCardData.cardType);
            // Find returns the first entry with a matching type, or null. When no prefab is
            // configured for the type, no row is added at all.
            UpgradeablePrefab prefab = _upgradeableTradeItemPrefabs.Find(p => p.upgradeableType == upgradeableType);

            if (prefab != null)
            {
                AddTradeItem(prefab.prefab, tradeData.givesQuantity, tradeData.givesCardData);
            }
        }
        else
        {
            // The TradeData itself serves as the display data for the currency row, since it
            // implements ICardDisplayData.
            AddTradeItem(_currencyTradeItemPrefab, tradeData.givesQuantity, tradeData);
        }
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // The trade is completed before the displays are cleaned up and before the base close
        // runs.
        TradeService.instance.CompleteTrade();
        foreach (var cardDisplay in _cardDiplays)
        {
            cardDisplay.Cleanup();
        }

        _tradeData = null;

        base.OnClosed(dialog);
    }

    private void AddTradeItem(GameObject prefab, double quantity, ICardDisplayData displayData)
    {
        GameObject go = Instantiate(prefab);
        ITradableCardDisplay tradeItem = go.GetComponent<ITradableCardDisplay>();
        // Setup runs before SetQuantity, so the quantity is applied to an already configured
        // display.
        tradeItem.Setup(displayData);
        tradeItem.SetQuantity(quantity);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the container.
        tradeItem.transform.SetParent(_tradeItemContainer, false);
        _cardDiplays.Add(tradeItem);
    }

    /// <summary>
    /// An inspector entry that maps an UpgradeableType to the prefab used to display cards of that
    /// type. The type defaults to Character.
    /// </summary>
    [Serializable]
    private class UpgradeablePrefab
    {
        [SerializeField]
        private GameObject _prefab = null;
        public GameObject prefab
        {
            get
            {
                return _prefab;
            }
        }

        [SerializeField]
        private UpgradeableType _upgradeableType = UpgradeableType.Character;
        public UpgradeableType upgradeableType
        {
            get
            {
                return _upgradeableType;
            }
        }
    }
}
