/*
 * Defines a character asset: its rarity, localized texts and unlock season, the plot points for
 * unlocking and for each upgrade level, and the card and business it upgrades. Its sprites come
 * from named child Images of a character prefab. They are cached on first read, or filled all at
 * once by Preload after it loads the referenced card, business and prefab assets. Level and
 * economy binding come from the Character the current user holds for this data. Per-level perks
 * are looked up in the upgrade bonus list by 1-based level.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.RalleTo.Features.PlotPoints;

[CreateAssetMenu]
public class CharacterData : ScriptableObject, ICardDisplayData, IEconomyBindingProviderContainer
{
    [SerializeField] private bool _ownedByDefault;
    [Tooltip("The Boys")]
    [SerializeField] private SpecialCharacter _specialCharacter;
    [SerializeField] private ItemRarity _characterRarity;
    [WeakReference][SerializeField] private AssetReferencePrefab _characterPrefab;
 
    // prefab sprites
    private Sprite _largeSprite;
    /// <summary>
    /// These sprite caches are private and not serialized. The sprite properties fill them lazily,
    /// or the end of PreloadCoroutine fills them all at once.
    /// </summary>
    private Sprite _dialogOverlaySprite;
    private Sprite _smallSprite;
    private Sprite _headSprite;
    private Sprite _cardSprite;

    [Tooltip("Used anywhere a character name appears")]
    [SerializeField] private LocalizableString _displayName;
    [Tooltip("Used on several screens")]
    [SerializeField] private LocalizableString _description;
    [SerializeField] private int _unlockSeason;


    [Tooltip("The plot point that is played when a new character is unlocked.")]
    [WeakReference][SerializeField] private AssetReferencePlotPointSequenceData _unlockCharacterPlotPointAssetReference;
    [Tooltip("The plot points that are played when the character is upgraded.")]
    [SerializeField] private List<UpgradeCharacterSequenceData> _upgradeCharacterSequenceDatas;


    [Header( "Upgrade Settings" )]
    [WeakReference][SerializeField] private AssetReferenceCardData _upgradeCardDataAssetReference;
    [WeakReference][SerializeField] private AssetReferenceBusinessData _upgradeBusinessDataAssetReference;
    [SerializeField] private BusinessInfluence _businessInfluence = BusinessInfluence.One;

    /// <summary>
    /// Index i holds the perks for level i + 1, as read by HasUpgradePerkAtLevel.
    /// </summary>
    [HideInInspector]
    [SerializeField] private List<UpgradePerk> _upgradeBonuses;

    //
    // Properties
    //
    public bool ownedByDefault { get { return _ownedByDefault; } }
    public SpecialCharacter specialCharacter { get { return _specialCharacter; } }
    public ItemRarity characterRarity { get { return _characterRarity; } }
    public AssetReferencePrefab characterPrefab { get { return _characterPrefab; } }
    /// <summary>
    /// A null result is not cached, so a missing child is searched again on every read. The prefab
    /// asset must already be loaded.
    /// </summary>
    public Sprite largeSprite { get { _largeSprite = _largeSprite ?? LoadSpriteFromPrefab( "Large" ); return _largeSprite; } }
    public Sprite dialogOverlaySprite { get { _dialogOverlaySprite = _dialogOverlaySprite ?? LoadSpriteFromPrefab( "DialogOverlay" ); return _dialogOverlaySprite; } }
    public Sprite smallSprite { get { _smallSprite = _smallSprite ?? LoadSpriteFromPrefab( "Small" ); return _smallSprite; } }
    public Sprite headSprite { get { _headSprite = _headSprite ?? LoadSpriteFromPrefab( "Head" ); return _headSprite; } }
    public Sprite cardSprite { get { _cardSprite = _cardSprite ?? LoadSpriteFromPrefab( "Card" ); return _cardSprite; } }
    public string displayName { get { return (string)_displayName; } }
    public string description { get { return (string)_description; } }
    public int unlockSeason { get { return _unlockSeason; } }
    public PlotPointSequenceData unlockCharacterPlotPoint { get { return _unlockCharacterPlotPointAssetReference.asset; } }
    public List<UpgradeCharacterSequenceData> upgradeCharacterSequenceDatas { get { return _upgradeCharacterSequenceDatas; } }
    public CardData upgradeCardData { get { return _upgradeCardDataAssetReference.asset; } }
    /// <summary>
    /// True only for BusinessInfluence.All, so the default of One gives false.
    /// </summary>
    public bool affectAllBusinesses { get { return _businessInfluence == BusinessInfluence.All; } }
    public BusinessInfluence businessInfluence { get { return _businessInfluence; } }
    public BusinessData upgradeBusinessData { get { return _upgradeBusinessDataAssetReference.asset; } }
    public List<UpgradePerk> upgradeBonuses { get { return _upgradeBonuses; } }
    public int level
    {
        get
        {
            // Gives level 0 when the current user has no Character for this data.
            Character character = UserData.current.GetCharacterFromCharacterData( this );
            if( null != character )
            {
                return character.level;
            }
            return 0;
        }
    }

    public event Action<IEconomyBindingProviderContainer> onBound;
    public event Action<IEconomyBindingProviderContainer> onUnbound;

    public IEconomyBindingProvider GetEconomyBindingProvider ()
    {
        // Without a current user there is nothing to bind to, so this returns null instead of
        // querying it.
        if( null == UserData.current )
        {
            return null;
        }
        return UserData.current.GetCharacterFromCharacterData( this );
    }

    public bool HasUpgradePerkAtLevel( UpgradePerkType upgradePerkType, int level )
    {
        // Level is 1-based. A perk exists only if the list has an entry for that level and its
        // multiplier is above 1, so level 3 with two entries gives false, and a multiplier of
        // exactly 1 counts as no perk. Perk types not listed here give false.
        if( upgradePerkType == UpgradePerkType.Payout )
        {
            return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].payoutMultiplier > 1f;
        }
        else if( upgradePerkType == UpgradePerkType.TimerReduction )
        {
            return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].speedMultiplier > 1f;
        }
        else if( upgradePerkType == UpgradePerkType.Discount )
        {
            return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].discountMultiplier > 1f;
        }
        else if( upgradePerkType == UpgradePerkType.TapPower )
        {
            return _upgradeBonuses.Count >= level && _upgradeBonuses[level - 1].tapPowerMultiplier > 1f;
        }
        return false;
    }

    public PlotPointSequenceData GetPlotPointSequenceDataForLevel( int level )
    {
        // Returns the first entry whose level matches, or null if none does.
        for( int count = 0; count < _upgradeCharacterSequenceDatas.Count; ++count )
        {
            if( _upgradeCharacterSequenceDatas[count].level == level )
            {
                return _upgradeCharacterSequenceDatas[count].plotPointSequence;
            }
        }
        return null;
    }

    public void InvokeOnBound ()
    {
        // The null check skips raising an event that has no subscribers. The sender passed is this
        // asset.
        if( null != onBound )
        {
            onBound( this );
        }
    }

    public void InvokeOnUnbound ()
    {
        if( null != onUnbound )
        {
            onUnbound( this );
        }
    }

    public bool HasUpgradePerkAtPreviousLevels( UpgradePerkType perkType )
    {
        // Checks levels 1 through the current level inclusive, so level 3 checks 1, 2 and 3. A
        // character the user does not have is at level 0 and gives false.
        int characterLevel = this.level;
        for( int i = 0; i < characterLevel; ++i )
        {
            if( i < _upgradeBonuses.Count && HasUpgradePerkAtLevel( perkType, i + 1 ) )
            {
                return true;
            }
        }
        return false;
    }

    public Coroutine Preload()
    {
        return TaskManager.CreateTask( PreloadCoroutine() ).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
        // References with an empty path are skipped, and each load is awaited before the next one
        // starts.
        if( !string.IsNullOrEmpty( _upgradeCardDataAssetReference.path ) )
        {
            yield return _upgradeCardDataAssetReference.LoadAsyncCoroutine();
        }
        if( !string.IsNullOrEmpty( _upgradeBusinessDataAssetReference.path ) )
        {
            yield return _upgradeBusinessDataAssetReference.LoadAsyncCoroutine();
        }
        if( !string.IsNullOrEmpty( _characterPrefab.path ) )
        {
            yield return _characterPrefab.LoadAsyncCoroutine();
        }

        // Runs after the prefab load so the sprite caches can be filled from the loaded prefab.
        _largeSprite = LoadSpriteFromPrefab( "Large" );
        _dialogOverlaySprite = LoadSpriteFromPrefab( "DialogOverlay" );
        _smallSprite = LoadSpriteFromPrefab( "Small" );
        _headSprite = LoadSpriteFromPrefab( "Head" );
        _cardSprite = LoadSpriteFromPrefab( "Card" );

        yield break;
    }

    //
    // Load Sprite from Prefab Child Transform
    //
    private Sprite LoadSpriteFromPrefab( string transformName )
    {
        // Transform.Find looks up a child by name under the prefab root. A missing child, or a
        // child without an Image, gives null.
        Transform transform = _characterPrefab.asset.transform.Find( transformName );
        if( null != transform )
        {
            UnityEngine.UI.Image image = transform.GetComponent<UnityEngine.UI.Image>();
            if( null != image )
            {
                return image.sprite;
            }
        }
        return null;
    }
}

/// <summary>
/// Pairs an upgrade level with the plot point sequence to play when the character reaches that
/// level, matched by GetPlotPointSequenceDataForLevel.
/// </summary>
[Serializable]
public class UpgradeCharacterSequenceData
{
    [SerializeField] private int _level;
    [WeakReference][SerializeField] private AssetReferencePlotPointSequenceData _plotPointSequenceAssetReference;

    public int level { get { return _level; } }
    public PlotPointSequenceData plotPointSequence { get { return _plotPointSequenceAssetReference.asset; } }
}
