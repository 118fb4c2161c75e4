/*
 * Confirms the purchase of a seasonal store trunk. Setup fills the dialog from the crate's data,
 * picks one preview card and registers the buy handler, which OnClosed removes again. Pressing buy
 * checks funds, deducts the price and opens CrateDialog with freshly generated contents, or opens
 * HashcoinUpsellDialog when funds are short; both paths close this dialog. The IDuplicatable
 * members expose the crate data, compare it by reference, and clone the buy button once the first
 * animator layer has played through.
 */
using SoltaVex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrunkConfirmDialog : DialogBase, IConfirmPurchaseDialog, IDuplicatable
{
	public Button buyButton { get { return _buyButton; }}
	public GameObject buyButtonObject { get { return buyButton.gameObject; }}
	
	[SerializeField]
	private TMPro.TextMeshProUGUI _titleText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _messageText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _buyButtonText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cancelButtonText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _liquorAmountText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cardNameText;

	[SerializeField]
	private GameObject _rarityBacking;

	[SerializeField]
	protected TMPro.TextMeshProUGUI _rarityText;

	[SerializeField]
	private Image _cardBacking;

	[SerializeField]
	private Image _cardImage;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cardAmountText;

	[SerializeField]
	private Image _newBadge;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cashAmountText;

	[SerializeField]
	private Image _trunkImage;

	[SerializeField]
	private Button _buyButton;

	/// <summary>
	/// Read by the buy handler and returned by the data property for duplicate checks.
	/// </summary>
	protected SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;

	private Action<CrateData> _callback;

	// ---------------------------------------------------------------------

	public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
	{
		int liquor = 0;

		_seasonalStoreCrateData = crate;
		_callback = callback;

		_trunkImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetChestIconForType(_seasonalStoreCrateData.crateData.chestArt, true);

		_titleText.text = _seasonalStoreCrateData.crateData.displayName;
		_messageText.text = Singleton<DataManager>.instance.uiLocalizationSettings.crateConfirmDialogMessage.GetLocalized();
		_buyButtonText.text = _seasonalStoreCrateData.purchasePrice.ToString();
		_cancelButtonText.text = Singleton<DataManager>.instance.uiLocalizationSettings.fuckOff.GetLocalized();
		
		string message = Singleton<DataManager>.instance.uiLocalizationSettings.crateConfirmLiquorAmount.GetLocalized();
		liquor = _seasonalStoreCrateData.crateData.GetMaxLiquor();

		// The localized message is a format string, and {0} receives the crate's maximum liquor.
		_liquorAmountText.text = string.Format(message, liquor);
		
		// Card

		IList<CharacterData> characters;
		IList<KeyValuePair<CharacterData, double>> cards;
		IList<KeyValuePair<BusinessData, double>> businesses;
		
		// At most one preview is chosen, because each fallback runs only while cData and bData are
		// both null, and the first non-empty list supplies its first entry. The order is fixed
		// Rare character unlocks, random Rare unlocks, fixed Common unlocks and random Common
		// unlocks, then random character cards and businesses by rarity.
		CharacterData cData = null;
		BusinessData bData = null;
		
		
		characters = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Rare);
		
		if(characters.Count > 0)
		{
			cData = characters[0];
		}
		
		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Rare);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}		
		if(cData == null && bData == null)
		{
			characters = _seasonalStoreCrateData.crateData.GetCharacterUnlocksByRarity(ItemRarity.Common);
			
			if(characters.Count > 0)
			{
				cData = characters[0];
			}
		}
		
		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterUnlocksByRarity(ItemRarity.Common);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}

		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}
		if(cData == null && bData == null)
		{
			businesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
			
			if(businesses.Count > 0)
			{
				bData = businesses[0].Key;
			}		
		}

		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Rare);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}
		if(cData == null && bData == null)
		{
			businesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Rare);
			
			if(businesses.Count > 0)
			{
				bData = businesses[0].Key;
			}		
		}
		
		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Rare);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}
		if(cData == null && bData == null)
		{
			businesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Rare);
			
			if(businesses.Count > 0)
			{
				bData = businesses[0].Key;
			}		
		}
		
		if(cData == null && bData == null)
		{
			cards = _seasonalStoreCrateData.crateData.GetRandomCharacterCardsByRarity(ItemRarity.Epic);
			if(cards.Count > 0)
			{
				cData = cards[0].Key;
			}
		}
		if(cData == null && bData == null)
		{
			businesses = _seasonalStoreCrateData.crateData.GetRandomBusinessByRarity(ItemRarity.Epic);
			
			if(businesses.Count > 0)
			{
				bData = businesses[0].Key;
			}		
		}
		
		// An unlocked character shows its own rarity backing and the maximum card count. A locked
		// one gets the Legendary backing and the new badge instead of a count.
		if(cData != null)
		{
			_rarityText.text = Singleton<DataManager>.instance.uiLocalizationSettings.GetRarityString(cData.characterRarity);
			_cardNameText.text = cData.displayName;
			_cardImage.sprite = cData.headSprite;
			
			
			if(UserData.current.IsCharacterUnlocked(cData))
			{
				_cardBacking.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(cData.characterRarity);
				message = Singleton<DataManager>.instance.uiLocalizationSettings.crateConfirmCardAmount.GetLocalized();
				double max = _seasonalStoreCrateData.crateData.GetMaximumCardRewardCount();
				_cardAmountText.text = string.Format(message, max);
				_cardAmountText.gameObject.SetActive(true);
				_newBadge.gameObject.SetActive(false);
			}
			else
			{
				_cardBacking.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Legendary);
				_cardAmountText.gameObject.SetActive(false);
				_newBadge.gameObject.SetActive(true);
			}
		}
		else if(bData != null)
		{
			// A business preview uses the Epic backing and its small icon, without the new badge.
			_cardBacking.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForRarity(ItemRarity.Epic);
			_cardImage.sprite = bData.smallIconSprite;
			_newBadge.gameObject.SetActive(false);
		}

		// Cash

		message = Singleton<DataManager>.instance.uiLocalizationSettings.crateConfirmCashAmount.GetLocalized();
		// The maximum cash reward is split into a formatted number and a unit symbol, which fill
		// {0} and {1} of the localized message.
		double maxCash = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate(null, false);
		string formattedNumber = FormattingUtilities.GetFormattedNumber(maxCash, true, false, 2);
		string symbol = FormattingUtilities.GetSymbol(maxCash, true);
		
		_cashAmountText.text = string.Format(message, formattedNumber, symbol);
		
		// Buy Button
		
		_buyButton.onClick.AddListener(OnBuyButtonPressed);
	}

	public bool IsReadyToDuplicate ()
	{
		// True once normalizedTime on layer 0 reaches 1, meaning the current state has played
		// through at least once; HandleBackButtonPressed also waits for this.
		return (bool)(GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0d);
	}

	public GameObject CreateVisualDuplicate ()
	{
		// Clones only the buy button object, not the whole dialog.
		var duplicatedObject = GameObject.Instantiate(buyButton.gameObject);
		return duplicatedObject;
	}

	private void OnBuyButtonPressed()
	{
		bool hasEnough = false;

		int wallet = 0;
		int cost = 0;

		// USD prices skip the wallet check. For other currencies, both wallet and price are
		// rounded to whole numbers before comparing, so a wallet of 99.6 becomes 100 and covers a
		// price of 100.
		if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.USD)
		{
			hasEnough = true;
		}
		else
		{
			wallet = Mathf.RoundToInt((float)UserData.current.GetCurrencyQuantity(_seasonalStoreCrateData.purchaseCurrency));
			cost = Mathf.RoundToInt((float)_seasonalStoreCrateData.purchasePrice);
		}
		
		if (hasEnough || wallet >= cost)
		{
			Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.purchase.asset);
			
			// HashCoin purchases are recorded as "Bought Trunk" with the crate type string, and
			// every other currency is recorded as "Store" with the crate name.
			if (_seasonalStoreCrateData.purchaseCurrency == UserData.Currency.HashCoins)
			{
				string crateTypeString = _seasonalStoreCrateData.crateData.crateType.ToString();
				UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _seasonalStoreCrateData.purchasePrice, true, "Bought Trunk", string.Empty, crateTypeString, string.Empty, _seasonalStoreCrateData.crateData.name);
			}
			else
			{
				UserData.current.RemoveCurrency(_seasonalStoreCrateData.purchaseCurrency, _seasonalStoreCrateData.purchasePrice, true, "Store", _seasonalStoreCrateData.crateData.name);
			}

			// Crate contents are generated inside the callback, once CrateDialog is available, and
			// passed to Show together with the crate and its source labels.
			ScreenManager.instance.ShowDialogAsync<CrateDialog>("CrateDialog", true, false, (CrateDialog dialog) =>
			                                                    {
				List<CrateItemDataBase> crateItems = _seasonalStoreCrateData.crateData.GetCrateContents();

				dialog.Show(crateItems, _seasonalStoreCrateData.crateData, "Store", _seasonalStoreCrateData.crateData.name);
			});
		}
		else
		{
			ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, 
			                                                             (HashcoinUpsellDialog dialog) =>
			{
				dialog.Setup();
			});
		}
		
		// Runs on both branches, so this dialog closes whether the crate dialog or the upsell
		// dialog opens.
		Close();
	}
	
	public void HandleCancelButtonPressed()
	{
		Close();
	}

	protected override void HandleBackButtonPressed()
	{
		// Back is ignored while any DimScreen sits under the effects container, or until
		// IsReadyToDuplicate reports the animation done; otherwise it goes through the normal
		// close handler.
		DimScreen dim = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
		
		if(dim != null || !IsReadyToDuplicate())
		{
			return;
		}
		else
		{
			HandleCloseButtonPress();
		}
	}

	/// <summary>
	/// Removes the listener that Setup added, so a dialog that is set up again after closing does
	/// not run OnBuyButtonPressed twice per click.
	/// </summary>
	protected override void OnClosed(DialogBase dialog)
	{
		_buyButton.onClick.RemoveListener(OnBuyButtonPressed);

		base.OnClosed(dialog);
	}

	// IDuplicatable

	public object data
	{
		get { return _seasonalStoreCrateData; }
	}

	public bool CompareData (object data)
	{
		// Uses reference equality, so a different SeasonalStoreCrateData instance with equal
		// values compares false, as does null or an object of another type.
		SeasonData.SeasonalStoreCrateData comparison = data as SeasonData.SeasonalStoreCrateData;

		if (comparison != null)
		{
			return (_seasonalStoreCrateData == comparison);
		}

		return false;
	}
}
