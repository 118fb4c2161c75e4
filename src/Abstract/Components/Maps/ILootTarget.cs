using UnityEngine;

/// <summary>
/// A HUD element that collected loot flies to.
/// </summary>
public interface ILootTarget
{
    Rect GetLootTargetWorldRect();
    void OnCollectableItemSpawned();
    void DidCollect();
}
