/*
 * A liquor pack asset authored in the editor. It is bought with a configured currency and price
 * and always rewards Liquor. Through IStoreCurrencyCardData, rewardQuantity returns
 * liquorRewardQuantity as a double and storeProductName is always empty. displaySprite is looked
 * up by image type from the store configuration, separately from iconSprite.
 */
using UnityEngine;
using SoltaVex.Services.Localization;

[CreateAssetMenu]
public class StoreLiquorCardData : ScriptableObject, IStoreCurrencyCardData 
{
	[SerializeField] private LocalizableString _displayName = null;
	[SerializeField] private LiquorImageType _liquorCardImageType;
	[SerializeField] private UserData.Currency _purchaseCurrency;
	[SerializeField] private double _purchasePrice;
	[SerializeField] private int _liquorRewardQuantity;
	[SerializeField] private Sprite _iconSprite;

	public LocalizableString displayName
	{
		get
		{
			return _displayName;
		}
	}

	public LiquorImageType liquorCardImageType
	{
		get
		{
			return _liquorCardImageType;
		}
	}

	public UserData.Currency purchaseCurrency
	{
		get
		{
			return _purchaseCurrency;
		}
	}

	public double purchasePrice
	{
		get
		{
			return _purchasePrice;
		}
	}

	public int liquorRewardQuantity
	{
		get
		{
			return _liquorRewardQuantity;
		}
	}

	public Sprite iconSprite
	{
		get
		{
			return _iconSprite;
		}
	}

	public string storeProductName
	{
		get
		{
			return string.Empty;
		}
	}

	//IStoreCurrencyCardData Interface
	public double rewardQuantity 
	{
		// Same value as liquorRewardQuantity, widened to double for the interface.
		get
		{
			return _liquorRewardQuantity;
		}
	}

	public UserData.Currency rewardCurrency 
	{
		get
		{
			return UserData.Currency.Liquor;
		}
	}

	public Sprite displaySprite
	{
		get
		{
			// Looked up again on each read, so it follows the current store configuration.
			return DataManager.instance.storeConfigurationData.GetLiquorImageFromLiquorImageType(_liquorCardImageType);
		}
	}

	//iDataFromConfigData Interface
	public string dataName
	{
		// Returns the asset's Unity object name.
		get
		{
			return name;
		}
	}
}
