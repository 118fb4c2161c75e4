/*
 * Abstract ScriptableObject describing a promo: inspector-set weak asset references for crate
 * data, two dialog prefabs and two crate sprites, plus localized last-chance dialog text,
 * reference names, a card rarity and a purchase value multiplier. Read-only properties expose
 * these, reading the asset straight from each reference and casting each localized string to
 * string. The dialog prefabs load through coroutines that wrap the reference's own load coroutine
 * and pass the loaded asset to a callback. The unload methods release references one group at a
 * time or all together.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

using SoltaVex.Core;
using SoltaVex.Services.Localization;

public abstract class PromoData : ScriptableObject
{
    [SerializeField, WeakReference] protected AssetReferenceCrateData _crateData = default;

    [WeakReference]
    [SerializeField] protected AssetReferencePrefab _promoDialogPrefab = default;
    [WeakReference]
    [SerializeField] protected AssetReferencePrefab _crateDialogPrefab = default;

    [WeakReference]
    [SerializeField] protected AssetReferenceSprite _closedCrateIcon = default;
    [SerializeField, WeakReference] protected AssetReferenceSprite _openCrateIcon = default;

    [Header("Localization")]
    [SerializeField] protected LocalizableString _lastChanceDialogTitle = default;
    [SerializeField] protected LocalizableString _lastChanceDialogButtonText = default;
    [SerializeField] protected LocalizableString _lastChanceDialogContent = default;

    [SerializeField] protected string _promoReferenceName = string.Empty;
    [SerializeField] protected string _purchaseReferenceName = string.Empty;
    [SerializeField] private ItemRarity _cardRarity = ItemRarity.Rare;
    /// <summary>
    /// Defaults to 5.0 when the asset does not override it.
    /// </summary>
    [SerializeField] private double _purchaseValueMultiplier = 5.0;

    public string referenceName => _promoReferenceName;

    public CrateData crateData => _crateData.asset;

    public string purchaseReferenceName => _purchaseReferenceName;

    public ItemRarity cardRarity => _cardRarity;

    public double purchaseValueMultiplier => _purchaseValueMultiplier;

    public string lastChanceDialogTitle => (string)_lastChanceDialogTitle;
    public string lastChanceDialogButtonText => (string)_lastChanceDialogButtonText;
    public string lastChanceDialogContent => (string)_lastChanceDialogContent;

    public Sprite closedCrateIcon => _closedCrateIcon.asset;
    public Sprite openCrateIcon => _openCrateIcon.asset;

    /// <summary>
    /// Yielding the nested coroutine makes the caller's coroutine wait until the wrapped load
    /// enumerator finishes.
    /// </summary>
    public IEnumerator LoadPromoDialogPrefabAsync(Action<GameObject> onPrefabLoaded)
    {
        yield return LoadAssetAsync(_promoDialogPrefab, onPrefabLoaded);
    }

    public IEnumerator LoadCrateDialogPrefabAsync(Action<GameObject> onPrefabLoaded)
    {
        yield return LoadAssetAsync(_crateDialogPrefab, onPrefabLoaded);
    }

    /// <summary>
    /// Releases all five references in turn: the promo dialog, the crate dialog, both crate
    /// sprites, then the crate data.
    /// </summary>
    public void UnloadAllAssetReferences()
    {
        UnloadPromoDialogReference();
        UnloadCrateDialogReference();
        UnloadCrateSpriteReferences();
        UnloadCrateDataReference();
    }

    public void UnloadPromoDialogReference()
    {
        _promoDialogPrefab.Unload();
    }

    public void UnloadCrateDialogReference()
    {
        _crateDialogPrefab.Unload();
    }

    public void UnloadCrateSpriteReferences()
    {
        _closedCrateIcon.Unload();
        _openCrateIcon.Unload();
    }

    public void UnloadCrateDataReference()
    {
        _crateData.Unload();
    }

    /// <summary>
    /// Shared by both prefab loaders; a null callback is allowed, so the load still runs but
    /// nothing is notified.
    /// </summary>
    private IEnumerator LoadAssetAsync<T>(AssetReference<T> prefab, Action<T> onPrefabLoaded) where T : UnityEngine.Object
    {
        yield return prefab.LoadAsyncCoroutine(reference =>
        {
            onPrefabLoaded?.Invoke(reference.asset);
        });
    }
}
