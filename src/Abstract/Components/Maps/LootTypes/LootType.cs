/*
 * Base asset for a kind of loot. It holds the display name, sprite and desired sprite count, and
 * exposes the configured cash, hashcoins and card types through DataManager. It also defines how
 * an amount or data object is given, combined, described and shown as sprites. The default combine
 * and description logic assume the value is a boxed double, so subclasses with other data must
 * override them.
 */
using SoltaVex;
using UnityEngine;

public abstract class LootType:ScriptableObject
{
    [SerializeField]
    protected SoltaVex.Services.Localization.LocalizableString _displayName;

    [SerializeField]
    [Tooltip("How many sprites should ideally appear when this type is exploded?")]
    private int _desiredSpriteCount;

    [SerializeField]
    private Sprite _displaySprite;

    public static LootType GetLootType(string name)
    {
        return Singleton<DataManager>.instance.lootConfigurationData.GetLootType(name);
    }

    public static LootType cash
    {
        get
        {
            return Singleton<DataManager>.instance.lootConfigurationData.cashType;
        }
    }

    public static LootType hashcoins
    {
        get
        {
            return Singleton<DataManager>.instance.lootConfigurationData.hashcoinsType;
        }
    }

    public static LootType card
    {
        get
        {
            return Singleton<DataManager>.instance.lootConfigurationData.cardType;
        }
    }

    public string displayName
    {
        get
        {
            return (string) _displayName;
        }
    }

    public int desiredSpriteCount
    {
        get
        {
            return _desiredSpriteCount;
        }
    }

    public Sprite displaySprite
    {
        get
        {
            return _displaySprite;
        }
    }

    public abstract void Give(object amountOrData);
    public abstract void RemoveOffset(object amountOrData);

    public virtual bool CanCombine(object amountOrData, object otherAmountOrData)
    {
        // Only two boxed doubles combine, so data objects such as card data stay separate unless a
        // subclass overrides this.
        return amountOrData is double && otherAmountOrData is double;
    }
    
    public virtual object Combine(object amountOrData, object otherAmountOrData)
    {
        return (double) amountOrData + (double) otherAmountOrData;
    }

    public virtual string GetListingDescription(object amountOrData)
    {
        // The "0" format rounds to a whole number, so 12.6 shows as "13". A value that is not a
        // boxed double throws InvalidCastException.
        return $"{(double) amountOrData:0}";
    }

    public virtual double lootFactor
    {
        get
        {
            return 1.0;
        }
    }

    public abstract AudioClip GetCollectedSound();
    public abstract LootSprite[] GetSprites(object amountOrData, double maxSpriteCount);

    public ILootTarget GetLootTarget()
    {
        // Looks up the HUD object that LootHudManager holds for this type and returns its
        // ILootTarget component.
        return LootHudManager.instance.GetTarget(this).GetComponent<ILootTarget>();
    }
}
