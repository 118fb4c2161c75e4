/*
 * Holds the card count and rarity for a reward, as serialized fields read through getters.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterUnlockCardReward
{
    [SerializeField]
    private int _cardCount;
    [SerializeField]
    private ItemRarity _rarity = ItemRarity.None;

    public ItemRarity rarity { get { return _rarity; } }
    public int cardCount { get { return _cardCount; } }
}
