using UnityEngine;

/// <summary>
/// A store card that sells an amount of a currency.
/// </summary>
public interface IStoreCurrencyCardData
{
	string dataName { get; }
	Sprite displaySprite { get; }
	UserData.Currency rewardCurrency { get; }
	double rewardQuantity { get; }
}
