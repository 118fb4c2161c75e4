/*
 * Offers a trade from a character, showing one row for what it takes and one for what it gives,
 * and keeps the yes button enabled only while the user can afford it. Initialize sets up the
 * visuals and rows, stores the trade data and callbacks, subscribes to currency and card changes,
 * and computes the button state once. Yes runs its callback and opens TradeCompleteDialog with the
 * same trade data, closing this dialog once that one is ready. No runs its callback and closes.
 * OnClosed undoes the subscriptions, cleans up the rows and clears the stored state.
 */
using SoltaVex.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using System;
using SoltaVex.Core;
using UnityEngine.UI;
using Shared;

public class TradingDialog : DialogBase
{
    [SerializeField]
    private Image _characterHead = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _title = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _gotItLabel = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _needItLabel = null;

    [SerializeField]
    private GameObject _currencyTradeItemPrefab = null;

    [SerializeField]
    private GameObject _crateTradeItemPrefab = null;

    [SerializeField]
    private Transform _tradeItemContainer = null;

    [SerializeField]
    private Button _yesButton = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _yesButtonText = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _noButtonText = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI _waitButtonText = null;

    [SerializeField]
    private List<UpgradeablePrefab> _upgradeableTradeItemPrefabs = new List<UpgradeablePrefab>();
    /// <summary>
    /// Filled by AddTradeItem so that OnClosed can clean up every row it created.
    /// </summary>
    private List<ICardDisplay> _cardDiplays = null;
    private TradeData _currentTradeData;
    private Action _yesCallback;
    private Action _noCallback;

    public void Initialize(TradeData tradeData, Action yesCallback, Action noCallback)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.lunchBag.asset, 1);

        _cardDiplays = new List<ICardDisplay>();

        _characterHead.sprite = tradeData.tradeCharacter.headSprite;

        _gotItLabel.text = UILocalizationSettings.main.tradeDialogGotItText.GetLocalized();
        _needItLabel.text = UILocalizationSettings.main.tradeDialogNeedItText.GetLocalized();
        _yesButtonText.text = UILocalizationSettings.main.tradeDialogYesButtonText.GetLocalized();
        _noButtonText.text = UILocalizationSettings.main.tradeDialogNoButtonText.GetLocalized();
        _waitButtonText.text = UILocalizationSettings.main.tradeDialogWaitButtonText.GetLocalized();

        // A takes card wins over a takes currency. If there is no card and the currency is None,
        // no takes row is added.
        if (tradeData.takesCardData)
        {
            // if taking a character card, show that card; if taking a business card, show that card
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeForFromCardType(tradeData.takesCardData.cardType);
            // The first prefab entry whose type matches is used. With no match, the takes row is
            // silently left out.
            UpgradeablePrefab prefab = _upgradeableTradeItemPrefabs.Find(p => p.upgradeableType == upgradeableType);

            if (prefab != null)
            {
                AddTradeItem(prefab.prefab, tradeData.takesQuantity, tradeData.takesCardData);
            }            
        }
        else if (tradeData.takesCurrency != UserData.Currency.None)
        {
            AddTradeItem(_currencyTradeItemPrefab, tradeData.takesQuantity, tradeData);
        }        

        // For gives, the order is crate, then card, then currency. The final else adds a currency
        // row unconditionally.
        if (tradeData.givesCrateData != null)
        {
            AddTradeItem(_crateTradeItemPrefab, tradeData.givesQuantity, tradeData.givesCrateData);
        }
        else if(tradeData.givesCardData != null)
        {
            // if giving a character card, show that card; if giving a business card, show that card
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeForFromCardType(tradeData.givesCardData.cardType);
            UpgradeablePrefab prefab = _upgradeableTradeItemPrefabs.Find(p => p.upgradeableType == upgradeableType);

            if (prefab != null)
            {
                AddTradeItem(prefab.prefab, tradeData.givesQuantity, tradeData.givesCardData);
            }

            
        }
        else
        {
            AddTradeItem(_currencyTradeItemPrefab, tradeData.givesQuantity, tradeData);
        }

        // Stored before subscribing and before UpdateButtonStates, because the button check reads
        // _currentTradeData.
        _currentTradeData = tradeData;
        _yesCallback = yesCallback;
        _noCallback = noCallback;

        // All three currency events share one handler that ignores its arguments. Card changes
        // call UpdateButtonStates directly because that event has no parameters to adapt.
        UserData.current.onCashChanged += HandleCurrencyChanged;
        UserData.current.onHashCoinsChanged += HandleCurrencyChanged;
        UserData.current.onLiquorsChanged += HandleCurrencyChanged;
        UserData.current.cards.onCardsChanged += UpdateButtonStates;

        // The first evaluation happens here, since no change event may fire while the dialog is
        // open.
        UpdateButtonStates();
    }

    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);

        // Each += in Initialize is removed here. Without this, UserData would keep calling into
        // this closed dialog and keep it referenced.
        UserData.current.onCashChanged -= HandleCurrencyChanged;
        UserData.current.onHashCoinsChanged -= HandleCurrencyChanged;
        UserData.current.onLiquorsChanged -= HandleCurrencyChanged;
        UserData.current.cards.onCardsChanged -= UpdateButtonStates;

        foreach(ICardDisplay display in _cardDiplays)
        {
            display.Cleanup();
        }

        // Clearing these means a yes press after close finds no callback to invoke.
        _currentTradeData = null;
        _yesCallback = null;
        _noCallback = null;
    }

    private void AddTradeItem(GameObject prefab, double quantity, ICardDisplayData displayData)
    {
        GameObject go = Instantiate(prefab);
        ITradableCardDisplay tradeItem = go.GetComponent<ITradableCardDisplay>();
        tradeItem.Setup(displayData);

        tradeItem.SetQuantity(quantity);

        tradeItem.transform.SetParent(_tradeItemContainer, false);
        _cardDiplays.Add(tradeItem);
    }

    /// <summary>
    /// Adapts the currency event signature to UpdateButtonStates; the user and value arguments are
    /// not used.
    /// </summary>
    private void HandleCurrencyChanged(UserData user, double value)
    {
        UpdateButtonStates();
    }

    private void UpdateButtonStates()
    {
        // UserData.CanAffordTrade alone decides affordability, re-evaluated on every subscribed
        // change.
        _yesButton.interactable = UserData.current.CanAffordTrade(_currentTradeData);
    }

    public void HandleYesButtonPress()
    {
        // The yes callback runs before the completion dialog is requested.
        _yesCallback?.Invoke();

        // The lambda runs once the completion dialog is available. Initialize must come before
        // Close, because Close leads to OnClosed, which sets _currentTradeData to null and would
        // otherwise hand the completion dialog null.
        ScreenManager.instance.ShowDialogAsync<TradeCompleteDialog>("TradeCompleteDialog", true, false, (dialog) =>
        {
            dialog.Initialize(_currentTradeData);
            Close();
        });
    }

    public void HandleNoButtonPress()
    {
        _noCallback?.Invoke();

        Close();
    }

    /// <summary>
    /// Same inspector mapping from UpgradeableType to row prefab as in TradeCompleteDialog,
    /// defaulting to Character.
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
