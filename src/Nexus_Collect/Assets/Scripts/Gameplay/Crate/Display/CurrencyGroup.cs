/*
 * Fills in a currency reward card. The content type is mapped to a currency, whose backing sprite,
 * icon and upper-cased name come from the core configuration data. The amount is formatted into
 * the footer, then the sparkle animation plays.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CurrencyGroup : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _cardHeader;
	[SerializeField]
	private TextMeshProUGUI _cardFooter;
	[SerializeField]
	private Image _cardBacking;
	[SerializeField]
	private Image _cardIcon;
	[SerializeField]
	private Animator _sparkles;

	public void Setup(CrateItemDataBase item)
	{
		// Each call draws a fresh random quantity, so two calls for the same item can show
		// different amounts.
		Setup(item.GetCrateContentType(), item.GetRarity(), item.GetRewardItemQuantity());
	}

	public void Setup(CrateContentType contentType, ItemRarity rarity, double amount)
	{
		// Content types other than Cash, HashCoins and Liquors stay Currency.None and use whatever
		// sprites the configuration returns for None.
		UserData.Currency type = UserData.Currency.None;
		if (contentType == CrateContentType.Cash)
		{
			type = UserData.Currency.Cash;
		}
		else if (contentType == CrateContentType.HashCoins)
		{
			type = UserData.Currency.HashCoins;
		}
		else if (contentType == CrateContentType.Liquors)
		{
			type = UserData.Currency.Liquor;
		}

		// The flag is true for every type except HashCoins and Liquors, so only those two skip the
		// conversion to whole numbers.
		var convertToWhole = (contentType != CrateContentType.HashCoins && contentType != CrateContentType.Liquors);

		_cardBacking.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForCurrency(type);
		_cardHeader.text = type.ToString().ToUpper();
		_cardIcon.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(type);
		_cardFooter.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(amount, true, convertToWhole, 2));
		_sparkles.SetTrigger("Sparkle");
	}
}
