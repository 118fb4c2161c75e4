/*
 * Purchase confirmation dialog for a store trunk. Setup stores the seasonal crate entry and fills
 * the trunk art, card backing and button texts. The buy button either pays in the entry's currency
 * and opens a CrateDialog with the crate contents, or opens the hashcoin upsell dialog when the
 * balance is short. Either way, the dialog then closes. Its duplication members let the buy button
 * be copied as a visual once the open animation has finished.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using TMPro;

public class TrunkCardDialog : DialogBase, IConfirmPurchaseDialog,IDuplicatable 
{
	[SerializeField]
	private Image _trunkImage;
	[SerializeField]
	private Image _cardBackImage;

	[SerializeField]
	private TextMeshProUGUI _buyButtonText;
	[SerializeField]
	private TextMeshProUGUI _cancelButtonText;
	[SerializeField]
	private Button _buyButton;

	private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData = null;

	private System.Action<CrateData> _callback = null;

	public Button buyButton { get { return _buyButton; } }
	public GameObject buyButtonObject { get { return _buyButton.gameObject; } }
	public SeasonData.SeasonalStoreCrateData seasonalStoreCrateData { get { return _seasonalStoreCrateData; } }

	public void Setup(SeasonData.SeasonalStoreCrateData crate, System.Action<CrateData> callback)
	{
		_seasonalStoreCrateData = crate;
		_callback = callback;

		this.Refresh ();
	}

	protected override void OnClosed(DialogBase dialog)
	{
		// Pairs with the AddListener in Refresh.
		_buyButton.onClick.RemoveListener(OnBuyButtonPressed);

		base.OnClosed(dialog);
	}

	private void Refresh()
	{
		_trunkImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_seasonalStoreCrateData.crateData.chestArt, true);
		_cardBackImage.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateType(this._seasonalStoreCrateData.crateData.crateType);
		_buyButtonText.text = DataManager.instance.uiLocalizationSettings.buyNow;
		_cancelButtonText.text = DataManager.instance.uiLocalizationSettings.fuckOff;
		_buyButton.onClick.AddListener(OnBuyButtonPressed);
	}

	/// <summary>
	/// USD purchases skip the balance check. Other currencies compare balance and price after
	/// rounding each to an int, so a balance of 149.6 against a price of 150 rounds to 150 and
	/// passes.
	/// </summary>
	private void OnBuyButtonPressed()
	{
		bool canAfford = false;
		int availableGems = 0;
		int requiredGems = 0;
		if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.USD)
		{
			canAfford = true;
		}
		else
		{
			availableGems = Mathf.RoundToInt((float)UserData.current.GetCurrencyQuantity(_seasonalStoreCrateData.purchaseCurrency));
			requiredGems = Mathf.RoundToInt((float)this._seasonalStoreCrateData.purchasePrice);
		}

		if (canAfford || availableGems >= requiredGems)
		{
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1f);
			// HashCoins removals pass the crate type and name as separate arguments, while other
			// currencies pass "Store" and the crate name.
			if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.HashCoins)
			{
				UserData.current.RemoveCurrency(_seasonalStoreCrateData.purchaseCurrency, _seasonalStoreCrateData.purchasePrice, true, "Bought Trunk", string.Empty, _seasonalStoreCrateData.crateData.crateType.ToString(), string.Empty, _seasonalStoreCrateData.crateData.name);
			}
			else
			{
				UserData.current.RemoveCurrency(_seasonalStoreCrateData.purchaseCurrency, _seasonalStoreCrateData.purchasePrice, true, "Store", _seasonalStoreCrateData.crateData.name);
			}

			ScreenManager.instance.ShowDialogAsync<CrateDialog>("CrateDialog", true, false, delegate(CrateDialog dialog)
			{
				List<CrateItemDataBase> cards = _seasonalStoreCrateData.crateData.GetCrateContents();

				dialog.Show(cards, _seasonalStoreCrateData.crateData, "Store", _seasonalStoreCrateData.crateData.name, false);
			});
		}
		else
		{
			System.Action<HashcoinUpsellDialog> showDialog = delegate(HashcoinUpsellDialog dialog)
			{
				dialog.Setup();
			};

			ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, showDialog);
		}

		// Reached on both the purchase path and the upsell path.
		this.Close();
	}

	public bool IsReadyToDuplicate()
	{
		// A normalizedTime of 1 or more on layer 0 means the current animator state has played
		// through at least once.
		return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0d;
	}

	public GameObject CreateVisualDuplicate()
	{
		GameObject buttonCopy = GameObject.Instantiate(this.buyButton.gameObject);

		return buttonCopy;
	}

	public object data
	{
		get { return _seasonalStoreCrateData; }
	}
	/// <summary>
	/// True only for the same SeasonalStoreCrateData instance; null or any other type gives false.
	/// </summary>
	public bool CompareData(object data)
	{
		SeasonData.SeasonalStoreCrateData seasonalCrateData = data as SeasonData.SeasonalStoreCrateData;
		return seasonalCrateData != null && _seasonalStoreCrateData == seasonalCrateData;
	}
	/// <summary>
	/// Back is ignored while a DimScreen exists under the effects container or the opening
	/// animation is still running; otherwise it acts like the close button.
	/// </summary>
	protected override void HandleBackButtonPressed() 
	{
		DimScreen previousDimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
		if (previousDimScreen != null || !this.IsReadyToDuplicate())
		{
			return;
		}

		this.HandleCloseButtonPress();
	}
}
