using System;
using UnityEngine;

/// <summary>
/// Something the player upgrades with cards: a business or a character.
/// </summary>
public interface IUpgradeable
{
    event Action<IUpgradeable> onUpgraded;

    CardData GetCardData();
    Sprite GetCardSprite();
    string GetDisplayName();
    int GetNumberOfOwnedCards();
    ItemRarity GetRarity();
    UpgradeableType GetUpgradeableType();
    UpgradeCosts GetUpgradeCosts();
    int GetUpgradeLevel();
}
