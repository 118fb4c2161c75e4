/*
 * Asset holding one time skip offer's display name, price and currency, reward length and icon,
 * exposed read-only through properties for the store's time skip cards.
 */
using UnityEngine;
using SoltaVex.Services.Localization;

[CreateAssetMenu]
public class TimeSkipCardData : ScriptableObject
{
    #region Serialized Variables
    [SerializeField]
    LocalizableString _displayName;
    [SerializeField]
    UserData.Currency _purchaseCurrency;
    [SerializeField]
    double _purchasePrice;
    [SerializeField]
    int _timeSkipRewardLength;
    [SerializeField]
    Sprite _iconSprite;
    #endregion

    #region Public Properties
    public LocalizableString displayName
    {
        get { return _displayName; }
    }

    public UserData.Currency purchaseCurrency
    {
        get { return _purchaseCurrency; }
    }

    public double purchasePrice
    {
        get { return _purchasePrice; }
    }

    public int timeSkipRewardLength
    {
        get { return _timeSkipRewardLength; }
    }

    public Sprite displaySprite
    {
        get { return _iconSprite; }
    }

    /// <summary>
    /// Returns the asset's own name, so renaming the asset changes this value.
    /// </summary>
    public string dataName
    {
        get { return name; }
    }
    #endregion
}
