/*
 * Wraps a CharacterData asset and exposes its upgrade state to the economy layer. The asset is
 * found by name through AssetManager and cached once. After that the character registers itself
 * with EconomyService, and the cached name is stored as a property so Initialize can rebind later.
 * The level is also stored through GSObject properties; changing it raises PropertyChanged and
 * onUpgraded. Upgrade reads costs at the current level, raises the level, deducts cards and
 * currencies, bumps goal counters and refreshes the multipliers of the affected businesses. Most
 * members dereference the cached data, so a constructor with a name or data, or Initialize, must
 * bind it first.
 */
using UnityEngine;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.Debugging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Debug = SoltaVex.Services.Debugging.Debug;

public class Character : GSObject, INotifyPropertyChanged, IEconomyBindingProvider, IUpgradeable
{
    /// <summary>
    /// Set at most once by RegisterCharacterData and cleared only by UnregisterCharacterData.
    /// </summary>
    private CharacterData _characterDataCache;

    public event PropertyChangedEventHandler PropertyChanged;
    public event Action<IUpgradeable> onUpgraded;

    [EconomySubscription("level")]
    public int level
    {
        get { return GetProperty<int>( 1, "level" ); }
        set
        {
            // PropertyChanged fires only when the value differs, but the highest-level check and
            // onUpgraded below run on every assignment, even the same value.
            SetPropertyAndNotify( value, "level" );
            // Keeps the user's highest character level as a running maximum; lower values leave it
            // unchanged.
            if( value > UserData.current.highestCharacterLevel )
            {
                UserData.current.highestCharacterLevel = value;
            }
            if( null != onUpgraded )
            {
                onUpgraded( this );
            }            
        }
    }

    public string characterDataName
    {
        get { return GetProperty<string>( "characterDataName" ); }
        set { SetProperty( value, "characterDataName" ); }
    }

    /// <summary>
    /// Leaves no data bound; Initialize has to be called once characterDataName holds a value.
    /// </summary>
    public Character() : base() {}

    public Character(string name) : this()
    {
        CharacterData data = LoadCharacterDataFromAssetManager( name );
        RegisterCharacterData( data );
    }

    public Character(CharacterData characterData) : this()
    {
        RegisterCharacterData( characterData );
    }

    /// <summary>
    /// Rebinds from the stored name; if the same data is already cached, registration returns early
    /// and does nothing.
    /// </summary>
    public void Initialize()
    {
        CharacterData data = LoadCharacterDataFromAssetManager( characterDataName );
        RegisterCharacterData( data );
    }

    /// <summary>
    /// A name "X" resolves to "Assets/AssetBundles/Data/Characters/X.asset"; a null or empty name
    /// yields null, which RegisterCharacterData reports as a warning.
    /// </summary>
    private CharacterData LoadCharacterDataFromAssetManager(string name)
    {
        if( !string.IsNullOrEmpty( name ) )
        {
            return AssetManager.Instance.GetAsset<CharacterData>( "Assets/AssetBundles/Data/Characters/" + name + ".asset" );
        }
        return null;
    }

    public CharacterData characterData { get { return _characterDataCache; } }
    /// <summary>
    /// With three upgrade bonuses, levels 3 and higher count as fully upgraded.
    /// </summary>
    public bool isFullyUpgraded { get { return level >= _characterDataCache.upgradeBonuses.Count; } }

    /// <summary>
    /// Only the first non-null data is accepted. Re-registering the same name is a silent no-op,
    /// and a different name is ignored with a warning, so a character cannot be rebound to other
    /// data.
    /// </summary>
    private void RegisterCharacterData(CharacterData data)
    {
        if( null == data )
        {
            Debug.LogWarning( "Character data to register is null" );
            return;
        }
        if( null != _characterDataCache )
        {
            if( _characterDataCache.name == data.name )
            {
                return;
            }
            Debug.LogWarning( "Trying to register " + data.name + " instead of current " + _characterDataCache.name );
            return;
        }
        // Always true here, since a non-null cache returned above.
        if( null == _characterDataCache )
        {
            _characterDataCache = data;
            characterDataName = data.name;
        }
        // Registers with the economy only once and raises the data's bound event only on that
        // first registration.
        if( !EconomyService.IsRegistered( this ) )
        {
            EconomyService.RegisterEconomyProvider( this );
            _characterDataCache.InvokeOnBound();
        }
    }
    /// <summary>
    /// Undoes registration in reverse: unregisters from the economy, raises the unbound event, then
    /// clears the cache and stored name.
    /// </summary>
    private void UnregisterCharacterData()
    {
        if( null != _characterDataCache )
        {
            if( EconomyService.IsRegistered( this ) )
            {
                EconomyService.UnregisterEconomyProvider( this );
                _characterDataCache.InvokeOnUnbound();
            }
        }
        _characterDataCache = null;
        characterDataName = null;
    }

    /// <summary>
    /// Derives the economy ID from the bound data's name, so it requires data to be registered.
    /// </summary>
    public int GetEconomyID () { return characterData.name.GetHashCode (); }

    /// <summary>
    /// Runs when the garbage collector finalizes the object, removing the economy registration and
    /// clearing the name.
    /// </summary>
    ~Character() 
    {
        UnregisterCharacterData();
    }

    public CardData GetCardData() { return _characterDataCache.upgradeCardData; }

    public int GetNumberOfOwnedCards() { return UserData.current.cards.GetCardAmount( _characterDataCache.upgradeCardData.cardType ); }

    /// <summary>
    /// Cost tables are indexed from zero, so level 1 reads entry 0.
    /// </summary>
    public UpgradeCosts GetUpgradeCosts() { return DataManager.instance.coreConfigurationData.GetUpgradeCostsByRarity( GetRarity(), level - 1, true ); }

    public string   GetDisplayName  ()              { return _characterDataCache.displayName; }
    public string   GetDescription  ()              { return _characterDataCache.description; }
    public Sprite   GetCardSprite   ()              { return _characterDataCache.cardSprite; }
    public int      GetUpgradeLevel ()              { return level; }
    public ItemRarity GetRarity ()                  { return _characterDataCache.characterRarity; }

    public List<UpgradePerkType> GetUpgradePerkTypes( ) 
    {
        return ( GetUpgradePerkTypes( level ) );
    }

    /// <summary>
    /// The parameter shadows the level property. Perks are listed in a fixed order: Payout,
    /// TimerReduction, Discount, TapPower.
    /// </summary>
    public List<UpgradePerkType> GetUpgradePerkTypes( int level )
    {
        List<UpgradePerkType> perks = new List<UpgradePerkType>();
        if( characterData.HasUpgradePerkAtLevel( UpgradePerkType.Payout, level ) )
        {
            perks.Add( UpgradePerkType.Payout );
        }
        if( characterData.HasUpgradePerkAtLevel( UpgradePerkType.TimerReduction, level ) )
        {
            perks.Add( UpgradePerkType.TimerReduction );
        }
        if( characterData.HasUpgradePerkAtLevel( UpgradePerkType.Discount, level ) )
        {
            perks.Add( UpgradePerkType.Discount );
        }        
        if( characterData.HasUpgradePerkAtLevel( UpgradePerkType.TapPower, level ) )
        {
            perks.Add( UpgradePerkType.TapPower );
        }
        return perks;
    }

    public float    GetPayoutMultiplier ()          { return GetPayoutMultiplier( level ); }
    /// <summary>
    /// Multiplies the payout factors of the first upgradeLevel bonuses. With bonuses 1.5 and 2.0,
    /// level 0 gives 1.0, level 1 gives 1.5, and level 2 or above gives 3.0.
    /// </summary>
    public float    GetPayoutMultiplier (int upgradeLevel) 
    {         
        float multiplier = 1.0f;
        for( int count = 0; count < _characterDataCache.upgradeBonuses.Count; ++count )
        {
            if( count >= upgradeLevel )
            {   break;  }
            multiplier *= _characterDataCache.upgradeBonuses[count].payoutMultiplier; 
        }
        return multiplier;
    }

    public float    GetTimerReductionMultiplier ()          { return GetTimerReductionMultiplier( level ); }
    /// <summary>
    /// Same cumulative product as the payout multiplier, using each bonus's speed factor.
    /// </summary>
    public float    GetTimerReductionMultiplier (int upgradeLevel) 
    {
        float multiplier = 1.0f;
        for( int count = 0; count < _characterDataCache.upgradeBonuses.Count; ++count )
        {
            if( count >= upgradeLevel )
            {   break;  }
            multiplier *= _characterDataCache.upgradeBonuses[count].speedMultiplier; 
        }
        return multiplier;
    }

    public float    GetDiscountMultiplier ()   { return GetDiscountMultiplier( level ); }
    /// <summary>
    /// Same cumulative product, using each bonus's discount factor.
    /// </summary>
    public float    GetDiscountMultiplier (int upgradeLevel)
    {
        float multiplier = 1.0f;
        for( int count = 0; count < _characterDataCache.upgradeBonuses.Count; ++count )
        {
            if( count >= upgradeLevel )
            {   break;  }
            multiplier *= _characterDataCache.upgradeBonuses[count].discountMultiplier;
        }
        return multiplier;
    }

    public float    GetTapPowerMultiplier( )                    { return GetTapPowerMultiplier( level );    } 
    /// <summary>
    /// Same cumulative product, using each bonus's tap power factor.
    /// </summary>
    public float    GetTapPowerMultiplier( int upgradeLevel )   
    {
        float multiplier = 1.0f;
        for( int count = 0; count < _characterDataCache.upgradeBonuses.Count; ++count )
        {
            if( count >= upgradeLevel )
            {   break;  }
            multiplier *= _characterDataCache.upgradeBonuses[count].tapPowerMultiplier;
        }
        return multiplier;
    }

    /// <summary>
    /// Does nothing when no cost entry exists for the current level.
    /// </summary>
    public void Upgrade()
    {
        UpgradeCosts upgradeCosts = GetUpgradeCosts();
        if( null != upgradeCosts )
        {
            // Costs were taken at the old level before this increment. onUpgraded listeners run
            // before any deduction, and the removal calls below receive the new level.
            ++level;

            // Each resource is deducted only when its cost is positive, so zero-cost entries skip
            // that removal call.
            if( 0 < upgradeCosts.cards )
            {
                string displayName = _characterDataCache.upgradeCardData.displayName;
                UserData.current.cards.RemoveCards( characterData.upgradeCardData.cardType, upgradeCosts.cards, true, "Upgrade Character", displayName, "character", this._characterDataCache.name, level );
            }
            if( 0 < upgradeCosts.liquor )
            {   
                UserData.current.RemoveCurrency( UserData.Currency.Liquor, upgradeCosts.liquor, true, "Upgrade Character", string.Empty, "character", string.Empty, this._characterDataCache.name, string.Empty, level, 0 );    
            }
            if( 0 < upgradeCosts.cash )
            {
                UserData.current.RemoveCurrency( UserData.Currency.Cash, upgradeCosts.cash, true, "Upgrade Character", this._characterDataCache.name, string.Empty, string.Empty, string.Empty, string.Empty, level, 0 );    
            }

            // Every upgrade counts toward the easy, medium and hard goals alike.
            UserData.current.easyGoalState.characterUpgradesCompleted++;
            UserData.current.mediumGoalState.characterUpgradesCompleted++;
            UserData.current.hardGoalState.characterUpgradesCompleted++;

            // All refreshes every business, One refreshes only the business linked to this
            // character, and any other influence value refreshes none.
            if( BusinessInfluence.All == _characterDataCache.businessInfluence )
            {
                foreach( Business business in UserData.current.businesses )
                {
                    business.UpdateUpgradeMultipliers();
                }
            }
            else if( BusinessInfluence.One == _characterDataCache.businessInfluence )
            {
                Business business = UserData.current.GetBusinessFromBusinessData( _characterDataCache.upgradeBusinessData );
                business.UpdateUpgradeMultipliers();
            }
        }
    }
    public UpgradeableType GetUpgradeableType()
    {
        return UpgradeableType.Character;
    }

    /// <summary>
    /// Uses the default equality comparer so unchanged values neither write nor notify.
    /// </summary>
    private void SetPropertyAndNotify<T>(T value, string propertyName)
    {
        if( !EqualityComparer<T>.Default.Equals( GetProperty<T>( propertyName ), value ) )
        {
            SetProperty<T>( value, propertyName );
            InvokePropertyChanged( propertyName );
        }
    }

    /// <summary>
    /// Raises the event only when at least one handler is attached.
    /// </summary>
    private void InvokePropertyChanged(string propertyName)
    {
        if( null != PropertyChanged )
        {
            PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
