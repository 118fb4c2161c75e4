using System;
using UnityEngine;

/// <summary>
/// A crate (trunk) card in the store.
/// </summary>
public interface IStoreTrunkCardDisplay
{
    GameObject gameObject { get; }
    Transform transform { get; }

    void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback);
    void OnScreenEnter();
    void UpdateNotifications();
    bool CompareCrateData(CrateData crateData);
    CrateData GetCrateData();
}
