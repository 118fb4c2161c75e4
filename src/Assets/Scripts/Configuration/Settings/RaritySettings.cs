/*
 * Holds the backing sprites tied to one item rarity as weak asset references. The sprite getters
 * return whatever each reference has loaded, so Preload is meant to run first. Preload loads the
 * three sprites one after another, each in its own TaskManager task, and LoadSpriteAsset skips any
 * reference that is null or has an empty path.
 */
using SoltaVex.Core;
using SoltaVex.ThirdParty.TaskManager;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RaritySettings
{
    [SerializeField]
    [WeakReference]
    private AssetReferenceSprite _panelBackingSprite;
    [WeakReference]
    [SerializeField]
    private AssetReferenceSprite _cardBackingSprite;
    [WeakReference]
    [SerializeField]
    private AssetReferenceSprite _cardBackingSpriteMini;
    [SerializeField]
    private ItemRarity _rarity = ItemRarity.None;

    public ItemRarity rarity { get { return _rarity; } }
    /// <summary>
    /// Gives the loaded asset of the reference, so the result depends on Preload having loaded it.
    /// </summary>
    public Sprite panelBackingSprite { get { return _panelBackingSprite.asset; } }
    public Sprite cardBackingSprite { get { return _cardBackingSprite.asset; } }
    public Sprite cardBackingSpriteMini { get { return _cardBackingSpriteMini.asset; } }

    /// <summary>
    /// Each task is yielded before the next one starts, so the sprites load in sequence, and the
    /// trailing yield adds one more frame.
    /// </summary>
    public IEnumerator Preload()
    {
        yield return TaskManager.CreateTask(LoadSpriteAsset(_panelBackingSprite)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSprite)).Start();
        yield return TaskManager.CreateTask(LoadSpriteAsset(_cardBackingSpriteMini)).Start();
        yield return null;
    }

    private IEnumerator LoadSpriteAsset(AssetReferenceSprite assetReference)
    {
        // A null reference or an empty path is skipped rather than loaded, so an unset sprite slot
        // does not stop Preload.
        if (assetReference != null && !string.IsNullOrEmpty(assetReference.path))
        {
            yield return TaskManager.CreateTask(assetReference.LoadAsyncCoroutine()).Start();
        }

        yield return null;
    }
}
