/*
 * Base asset for hash-coin store cards. It holds a serialized display name and sprite, fixes the
 * purchase currency to USD and the reward currency to HashCoins, and leaves price, reward quantity
 * and store product name to subclasses.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

public abstract class HashCoinsCardData : ScriptableObject, IStoreCurrencyCardData
{
    [SerializeField]
    protected LocalizableString _displayName = null;
    [SerializeField]
    private Sprite _displaySprite;

    public LocalizableString displayName { get { return _displayName; } }
    public Sprite displaySprite { get { return _displaySprite; } }
    public UserData.Currency purchaseCurrency { get { return UserData.Currency.USD; } }
    public UserData.Currency rewardCurrency { get { return UserData.Currency.HashCoins; } }
    public abstract double purchasePrice { get; }
    public abstract double rewardQuantity { get; }
    public abstract string storeProductName { get; }

    /// <summary>
    /// Returns the Unity object name of the asset.
    /// </summary>
    public string dataName { get { return name; } }
}
