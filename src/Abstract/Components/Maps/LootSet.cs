/*
 * Holds loot keyed by loot type, merging repeats where the type allows, and keeps a running total
 * of the sprites its entries want in an explosion. Unity serialization goes through a list of
 * pairs, which is rebuilt into the dictionary after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LootSet : ISerializationCallbackReceiver
{
    [Serializable]
    private class LootPair
    {
        public LootType type;
        public object amountOrData;
    }

    private Dictionary<LootType, LootPair> _sets = new Dictionary<LootType, LootPair>();
    
    [SerializeField]
    private List<LootPair> _pairs;

    public LootSet() { }

    public LootSet(LootType type, object amountOrData)
    {
        AddLootItem(type, amountOrData);
    }

    public LootSet(Dictionary<LootType, object> lootItems)
    {
        foreach (var item in lootItems)
        {
            AddLootItem(item.Key, item.Value);
        }
    }

    public static LootSet Merge(IEnumerable<LootSet> lootSets)
    {
        var newSet = new LootSet();
        foreach (var set in lootSets)
        {
            newSet.Combine(set);
        }
        // Merging an empty sequence gives an empty set.
        return newSet;
    }

    public void Combine(LootSet lootSet)
    {
        foreach (var set in lootSet._sets.Values)
        {
            AddLootItem(set.type, set.amountOrData);
        }
    }

    public void AddLootItem(LootType type, object amountOrData)
    {
        // A type already present is merged only if it says it can combine; otherwise Add throws
        // ArgumentException for the duplicate key.
        if (_sets.ContainsKey(type) && type.CanCombine(_sets[type].amountOrData, amountOrData))
        {
            _sets[type].amountOrData = type.Combine(_sets[type].amountOrData, amountOrData);
        }
        else
        {
            _sets.Add(type, new LootPair{type = type, amountOrData = amountOrData});
        }
        // This counts on every call, merged or not, so adding cash twice counts its
        // desiredSpriteCount twice.
        totalDesiredSpriteCount += type.desiredSpriteCount;
    }

    public Dictionary<LootType, object> loot
    {
        get
        {
            // A new dictionary is built on every read, so changing it leaves the set unchanged.
            return _sets.Values.ToDictionary(x => x.type, y => y.amountOrData);
        }
    }

    public int totalDesiredSpriteCount
    {
        get;
        private set;
    }

    public AudioClip GetCollectedSound()
    {
        AudioClip clip = null;
        // Returns the sound of the first entry in dictionary enumeration order, or null when the
        // set is empty.
        foreach (var pair in loot)
        {
            return pair.Key.GetCollectedSound();
        }
        return clip;
    }


    public void OnBeforeSerialize()
    {
        if (_sets == null)
        {
            _pairs = new List<LootPair>();
        }
        else
        {
            _pairs = _sets.Values.ToList();
        }
    }

    public void OnAfterDeserialize()
    {
        _sets = new Dictionary<LootType, LootPair>();
        // The total is reset before the pairs are re-added so it does not grow on top of an old
        // value.
        totalDesiredSpriteCount = 0;
        if (_pairs != null)
        {
            foreach (var pair in _pairs)
            {
                AddLootItem(pair.type, pair.amountOrData);
            }
        }
    }
}
