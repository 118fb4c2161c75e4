/*
 * Maps each loot type to a HUD object set in the inspector, and exposes the scene instance whose
 * transform becomes the parent of spawned loot items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LootHudManager : MonoBehaviour
{
    [Serializable]
    private class LootTargetMapping
    {
        public LootType lootType;
        [Tooltip("Must have a MonoBehaviour implementing ILootTarget.")]
        public GameObject target;
    }

    private static LootHudManager _instance;

    private Dictionary<LootType, GameObject> _lootTargetLookup;

    [SerializeField]
    private List<LootTargetMapping> _lootTargets;

    public static LootHudManager instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<LootHudManager>();
            return _instance;
        }
    }

    public void Start()
    {
        // ToDictionary throws ArgumentException if two mappings share a loot type.
        _lootTargetLookup = _lootTargets.ToDictionary(x => x.lootType, y => y.target);
    }

    public GameObject GetTarget(LootType type)
    {
        // Throws KeyNotFoundException for an unmapped type, and fails if it is called before Start
        // has built the lookup.
        return _lootTargetLookup[type];
    }
}
