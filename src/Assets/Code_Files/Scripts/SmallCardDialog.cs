/*
 * Shows a confirmation dialog for one small store card, which is a liquor pack, a hash-coins pack
 * or a time skip. Setup stores the three card references, and Refresh, OnBuyButtonPressed and data
 * each use the first non-null one in the order liquor, hash coins, time skip. For a time skip,
 * Setup works out the idle cash the player would earn over the skip and keeps it in
 * _skipAheadReward, which the buy handler later grants and passes to a follow-up dialog, so Setup
 * must run before the buy button is pressed. Real-money hash-coin purchases go to StoreService,
 * every other purchase changes UserData.current directly, and the dialog closes on every path.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex;
using SoltaVex.Services.Mentor;
using TMPro;

public class SmallCardDialog : DialogBase, IConfirmPurchaseDialog, IDuplicatable
{
	[SerializeField] private TextMeshProUGUI _confirmAmountTitle;
	[SerializeField] private Image _rewardImage;
	[SerializeField] private TextMeshProUGUI _rewardQuantity;
	[SerializeField] private TextMeshProUGUI _buyText;
	[SerializeField] private TextMeshProUGUI _cancelText;
	[SerializeField] private Button _buyButton;

	/// <summary>
	/// Refresh, OnBuyButtonPressed and data each test these three fields in the order liquor, hash
	/// coins, time skip, and act only on the first non-null one.
	/// </summary>
	private StoreLiquorCardData _liquorCardData;
	private HashCoinsCardData _hashCoinsCardData;
	private TimeSkipCardData _timeSkipData;
	/// <summary>
	/// Cash amount computed once in Setup for a time skip, then granted, offset and passed on in
	/// OnBuyButtonPressed.
	/// </summary>
	private double _skipAheadReward;
    public Button buyButton
    {
        get
        {
            return _buyButton;
        }
    }

    public GameObject buyButtonObject
    {
        get
        {
            return _buyButton.gameObject;
        }
    }

    public StoreLiquorCardData liquorCardData
    {
        get
        {
            return _liquorCardData;
        }
    }

    public HashCoinsCardData hashCoinsCardData
    {
        get
        {
            return _hashCoinsCardData;
        }
    }

    public TimeSkipCardData timeSkipData
    {
        get
        {
            return _timeSkipData;
        }
    }

    /// <summary>
    /// timeSkipData defaults to null, so liquor and hash-coin callers can leave it out. Refresh
    /// only sets the icon for a time skip, so its quantity, title and button texts are all written
    /// here.
    /// </summary>
    public void Setup(StoreLiquorCardData liquorCardData, HashCoinsCardData hashCoinsCardData, TimeSkipCardData timeSkipData = null)
	{
		_liquorCardData = liquorCardData;
		_hashCoinsCardData = hashCoinsCardData;
		_timeSkipData = timeSkipData;

		if(timeSkipData != null)
		{
			// The reward is the idle amount UserData reports for now plus timeSkipRewardLength
			// hours. For example, a length of 4 asks for the idle amount at now + 4 h.
			System.DateTime skipToTime = TimerService.instance.now.AddHours(timeSkipData.timeSkipRewardLength);
			_skipAheadReward = UserData.current.GetIdleRewardAmount(skipToTime);

			_rewardQuantity.text = FormattingUtilities.GetFormattedNumber(_skipAheadReward, true, true, 2, true);
			_confirmAmountTitle.text = UILocalizationSettings.main.timeSkipConfirmDialogText.GetLocalized();
			_buyText.text = UILocalizationSettings.main.timeSkipConfirmButtonText.GetLocalized();
		}
		else
		{
			// Liquor and hash-coin cards get only the generic buy label here, and
			// _confirmAmountTitle is left as it was.
			_buyText.text = DataManager.instance.uiLocalizationSettings.buyNow;
		}

		_cancelText.text = DataManager.instance.uiLocalizationSettings.fuckOff;

		// Refresh runs last, so for liquor and hash-coin cards it writes the quantity text and
		// sets the icon.
		Refresh();
	}

	/// <summary>
	/// Sets the icon and quantity text for the first non-null card. For a USD hash-coin card whose
	/// product has no localized price, it fires the buy button Animator's "Disabled" trigger.
	/// </summary>
	private void Refresh()
	{
		if(_liquorCardData != null)
		{
			_rewardImage.sprite = DataManager.instance.storeConfigurationData.smallLiquorImage;
			_rewardQuantity.text = "x" + _liquorCardData.liquorRewardQuantity.ToString();
		}
		else if(_hashCoinsCardData != null)
		{
			_rewardImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.HashCoins);
			_rewardQuantity.text = "x" + _hashCoinsCardData.rewardQuantity.ToString();
			//if we are purchasing with USD and the purchaseString is empty, make visual disabled
			if(_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD &&
			   string.IsNullOrEmpty(StoreService.instance.GetLocalizedPrice(_hashCoinsCardData.storeProductName)) &&
			   _buyButton != null)
			{
				_buyButton.GetComponent<Animator>().SetTrigger("Disabled");
			}
		}
		else if(_timeSkipData != null)
		{
			_rewardImage.sprite = DataManager.instance.coreConfigurationData.cashIcon.asset;
			//rewardQuantity gets set in the Setup()
		}
	}

	/// <summary>
	/// Balance checks round both the held amount and the price to the nearest int through float.
	/// For example, holding 9.6 against a price of 10 rounds to 10 &gt;= 10, and the purchase goes
	/// ahead. A short balance opens the hash-coin upsell for liquor and time-skip cards, and a "Not
	/// Enough" basic dialog for hash-coin cards.
	/// </summary>
	public void OnBuyButtonPressed()
	{
		bool isPayingWithRealMoney = false;
		int possessedCurrency = 0;
		int purchaseCost = 0;

		if(_liquorCardData != null)
		{
			if(_liquorCardData.purchaseCurrency == UserData.Currency.USD)
            {
				isPayingWithRealMoney = true;
            }
			else
			{
				possessedCurrency = Mathf.RoundToInt((float) UserData.current.GetCurrencyQuantity(_liquorCardData.purchaseCurrency));
				purchaseCost = Mathf.RoundToInt((float) _liquorCardData.purchasePrice);
			}

			if (isPayingWithRealMoney || possessedCurrency >= purchaseCost)
			{
				SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);

				//Logging for Cortex / Kinesis Stream
				if (_liquorCardData.purchaseCurrency == UserData.Currency.HashCoins)
				{
					// rewardQuantity is the double form of liquorRewardQuantity, converted to int
					// for the logged quantity argument.
					int quantityPurchased = System.Convert.ToInt32(_liquorCardData.rewardQuantity);
					UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _liquorCardData.purchasePrice, true, "Bought Liquor", string.Empty, "liquor", string.Empty, _liquorCardData.name, string.Empty, quantityPurchased);
				}
				else
				{
					UserData.current.RemoveCurrency(_liquorCardData.purchaseCurrency, _liquorCardData.purchasePrice, true, "Store", _liquorCardData.name);
				}

				// Liquor is granted by liquorRewardQuantity, the same value that rewardQuantity
				// exposes as a double.
				UserData.current.AddCurrency(UserData.Currency.Liquor, _liquorCardData.liquorRewardQuantity, true, "Store", _liquorCardData.name);
			}
			else
			{
				ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) =>
				{
					dialog.Setup();
				});
			}
		}
		else if(_hashCoinsCardData != null)
		{
			if(_hashCoinsCardData.purchaseCurrency == UserData.Currency.USD)
			{
				isPayingWithRealMoney = true;
			}

			//Call to Unity IAP
			if(isPayingWithRealMoney)
			{
				// This branch only sends the event and starts the store purchase. No currency is
				// removed or granted in this method.
				SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new ELRIRAActionEvent("Initialize Purchase", _hashCoinsCardData.name));
				// The (int) cast drops any fraction of the double reward quantity.
				StoreService.instance.PurchaseProductByName(_hashCoinsCardData.storeProductName, (int) _hashCoinsCardData.rewardQuantity);
			}
			else
			{
				possessedCurrency = Mathf.RoundToInt((float) UserData.current.GetCurrencyQuantity(_hashCoinsCardData.purchaseCurrency));
				purchaseCost = Mathf.RoundToInt((float) _hashCoinsCardData.purchasePrice);

				if(possessedCurrency >= purchaseCost)
				{
					UserData.current.RemoveCurrency(_hashCoinsCardData.purchaseCurrency, _hashCoinsCardData.purchasePrice, true, "Store", _hashCoinsCardData.name);
					UserData.current.AddCurrency(UserData.Currency.HashCoins, _hashCoinsCardData.rewardQuantity, true, "Store", _hashCoinsCardData.name);
				}
				else
				{
					ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
					{
						dialog.Initialize("Purchase Failed ", string.Format("Not Enough {0}", _hashCoinsCardData.purchaseCurrency.ToString()), "OK", null, null, false, false);
					});
				}
			}
		}
		else if(_timeSkipData != null)
		{
			if(_timeSkipData.purchaseCurrency == UserData.Currency.USD)
			{
				isPayingWithRealMoney = true;
			}
			else
			{
				possessedCurrency = Mathf.RoundToInt((float) UserData.current.GetCurrencyQuantity(_timeSkipData.purchaseCurrency));
				purchaseCost = Mathf.RoundToInt((float) _timeSkipData.purchasePrice);
			}
			
			if (isPayingWithRealMoney || possessedCurrency >= purchaseCost)
			{
				SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);
				
				//Logging for Cortex / Kinesis Stream
				if (_timeSkipData.purchaseCurrency == UserData.Currency.HashCoins)
				{
					UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _timeSkipData.purchasePrice, true, "Bought Time Skip", string.Empty, "time_skip", string.Empty, _timeSkipData.name);
				}
				else
				{
					UserData.current.RemoveCurrency(_timeSkipData.purchaseCurrency, _timeSkipData.purchasePrice, true, "Store", _timeSkipData.name);
				}
				
				// Grants the amount computed in Setup, not a fresh one, so the player receives
				// exactly what the dialog displayed.
				UserData.current.AddCurrency(UserData.Currency.Cash, _skipAheadReward, true, "Time Skip", _timeSkipData.name);
				UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -_skipAheadReward); //we remove an Offset of what we awarded, since we aren't actually away from the game to earn that idle money
				// SkipTime receives the same hour count that Setup added to the current time to
				// compute the reward.
				UserData.current.SkipTime(_timeSkipData.timeSkipRewardLength);

				ScreenManager.instance.ShowDialogAsync<TimeSkipLaterDialog>("TimeSkipLaterDialog", true, false, (dialog) => 
				{
					dialog.Setup(_timeSkipData, _skipAheadReward);
				});
			}
			else
			{
				ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, (dialog) =>
				{
					dialog.Setup();
				});
			}
		}

		// Runs after every branch, including after opening the upsell or failure dialog and after
		// handing off a real-money purchase.
		this.Close();
	}

	/// <summary>
	/// True once the current state on Animator layer 0 has played through at least once. For
	/// example, a normalizedTime of 0.5 halfway through the opening animation returns false.
	/// </summary>
	public bool IsReadyToDuplicate()
	{
		return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
	}

	/// <summary>
	/// Instantiate is called without a parent, so the copy of the buy button is created at the
	/// scene root, apart from this dialog.
	/// </summary>
	public GameObject CreateVisualDuplicate()
	{
		GameObject buttonCopy = Instantiate(buyButton.gameObject);
		return buttonCopy;
	}

	/// <summary>
	/// Returns the same card that Refresh and the buy handler act on, or null when none of the
	/// three is set.
	/// </summary>
	public object data
	{
		get
		{
			if(_liquorCardData != null)
			{
				return _liquorCardData;
			}
			else if(_hashCoinsCardData != null)
			{
				return _hashCoinsCardData;
			}
			else if(_timeSkipData != null)
			{
				return _timeSkipData;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Compares by reference with the field that matches the argument's runtime type. The hash-coin
	/// check casts to StoreHashCoinsCardData, and a null or unmatched argument returns false.
	/// </summary>
	public bool CompareData(object data)
	{
		StoreLiquorCardData liquorData = data as StoreLiquorCardData;
		if(liquorData != null)
		{
			return _liquorCardData == liquorData;
		}

		StoreHashCoinsCardData hashCoinsData = data as StoreHashCoinsCardData;
		if(hashCoinsData != null)
		{
			return _hashCoinsCardData == hashCoinsData;
		}

		TimeSkipCardData timeSkipdata = data as TimeSkipCardData;
		if(timeSkipdata != null)
		{
			return _timeSkipData == timeSkipdata;
		}

		//default return
		return false;
	}

	/// <summary>
	/// Back is ignored while any DimScreen exists under the effects container or while the dialog's
	/// animation has not finished. Otherwise it closes the same way as the close button.
	/// </summary>
	protected override void HandleBackButtonPressed()
	{
		//we have to ignore default behaviour here and pass it to our effect after we want to close
		DimScreen dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
		if(dimScreen != null || !IsReadyToDuplicate())
		{
			return;
		}

		HandleCloseButtonPress();
	}
}
