/*
 * Loot type for one configured currency, whose amounts are boxed doubles. Give adds the amount to
 * the user's balance, RemoveOffset passes it to the currency offset, and the collection sound
 * depends on the currency.
 */
using SoltaVex;
using UnityEngine;

public class CurrencyLootType : SpriteRankLootType
{
    [SerializeField]
    private UserData.Currency _currency;

    public override void Give(object amountOrData)
    {
        var amount = (double)amountOrData;
        // Only Cash and HashCoins are handled; any other currency value gives nothing.
        switch (_currency)
        {
            case UserData.Currency.Cash:
                UserData.current.AddCurrency(UserData.Currency.Cash, amount, false);
                break;
            case UserData.Currency.HashCoins:
                UserData.current.AddCurrency(UserData.Currency.HashCoins, amount, false);
                break;
        }
    }

    public override void RemoveOffset(object amountOrData)
    {
        var amount = (double) amountOrData;
        // Unlike Give, this passes _currency straight through, so any currency value reaches
        // AddCurrencyOffset.
        UserData.current.AddCurrencyOffset(_currency, amount);
    }

    public override AudioClip GetCollectedSound()
    {
        switch (_currency)
        {
            case UserData.Currency.Cash:
                return Singleton<DataManager>.instance.audioConfigurationData.cashHittingWallet.asset;
            case UserData.Currency.HashCoins:
                return Singleton<DataManager>.instance.audioConfigurationData.hashCoinsHittingWallet.asset;
            default:
                return null;
        }
    }

    public override double lootFactor
    {
        get
        {
            // Every branch returns 1.0, the same value as the base LootType.
            switch (_currency)
            {
                case UserData.Currency.Cash:
                case UserData.Currency.HashCoins:
                default:
                    return 1.0;
            }
        }   
    }
}
