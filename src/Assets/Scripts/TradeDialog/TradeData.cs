/*
 * Asset describing one trade offer: the character offering it, what it takes (a currency or a
 * card, with a quantity) and what it gives (a currency, a card or a crate, with a quantity). It
 * also carries a flag for removal from a pool once the trade completes. The asset-backed
 * properties read .asset from their weak references on every access. The class itself does not
 * enforce "pick one"; the trade dialogs resolve this by priority. For takes, a card wins over a
 * currency. For gives, a crate wins, then a card, then a currency.
 */
using SoltaVex.Core;
using UnityEngine;

[CreateAssetMenu]
public class TradeData : ScriptableObject, ICardDisplayData
{
    [SerializeField]
    [WeakReference]
    private AssetReferenceCharacterData _tradeCharacterAssetReference = null;
    public CharacterData tradeCharacter
    {
        get 
        {
            return _tradeCharacterAssetReference.asset;
        }
    }

    [SerializeField]
    private bool _removeFromPoolWhenComplete = false;
    public bool removeFromPoolWhenComplete
    {
        get
        {
            return _removeFromPoolWhenComplete;
        }
    }

    /// <summary>
    /// The Header only labels this group in the inspector. A currency of None together with no card
    /// asset leaves the trading dialog with no takes row.
    /// </summary>
    [SerializeField]
    [Header("Takes (Pick One)")]
    private UserData.Currency _takesCurrency = UserData.Currency.None;

    [SerializeField]
    private double _takesQuantity = 0;
    public double takesQuantity
    {
        get
        {
            return _takesQuantity;
        }
    }

    /// <summary>
    /// Shared by whichever kind of gift is shown; its backing field is declared further down, which
    /// C# allows.
    /// </summary>
    public double givesQuantity
    {
        get
        {
            return _givesQuantity;
        }
    }

    [SerializeField]
    [WeakReference]
    private AssetReferenceCardData _takesCardDataAssetReference = null;

    public UserData.Currency takesCurrency
    {
        get
        {
            return _takesCurrency;
        }
    }

    public CardData takesCardData
    {
        get
        {
            return _takesCardDataAssetReference.asset;
        }
    }

    /// <summary>
    /// The dialogs fall back to a currency row whenever there is no crate and no card, even if this
    /// field is still None.
    /// </summary>
    [SerializeField]
    [Header("Gives (Pick One)")]
    private UserData.Currency _givesCurrency = UserData.Currency.None;

    [SerializeField]
    private double _givesQuantity = 0;

    [SerializeField]
    [WeakReference]
    private AssetReferenceCardData _givesCardDataAssetReference = null;

    [SerializeField]
    [WeakReference]
    private AssetReferenceCrateData _givesCrateDataAssetReference = null;

    public UserData.Currency givesCurrency
    {
        get
        {
            return _givesCurrency;
        }
    }

    public CardData givesCardData
    {
        get
        {
            return _givesCardDataAssetReference.asset;
        }
    }

    public CrateData givesCrateData
    {
        get
        {
            return _givesCrateDataAssetReference.asset;
        }
    }

    
}
