/*
 * Shows a loot set as UI rows. Assigning lootSet rebuilds them, with one LootSetListingEntry per
 * loot pair, spawned from the configured prefab under _entryContainer. Each row shows its loot
 * type's sprite and the description for that pair's amount or data. Rows are tracked in _entries
 * so they can be recycled on rebuild and on destroy.
 */
using System.Collections.Generic;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;

public class LootSetListing : MonoBehaviour
{
    [SerializeField]
    private RectTransform _entryContainer;

    private LootSet _lootSet;
    /// <summary>
    /// Rows currently shown; cleared after every recycle pass so a row is never recycled twice.
    /// </summary>
    private List<LootSetListingEntry> _entries = new List<LootSetListingEntry>();

    public LootSet lootSet
    {
        get
        {
            return _lootSet;
        }
        set
        {
            _lootSet = value;
            // Rebuilds right away, so the value must not be null, because RefreshLootSet reads its
            // loot.
            RefreshLootSet();
        }
    }

    private void OnDestroy()
    {
        foreach (var entry in _entries)
        {
            entry.gameObject.Recycle();
        }
        _entries.Clear();
    }

    private void RefreshLootSet()
    {
        foreach (var entry in _entries)
        {
            entry.gameObject.Recycle();
        }
        _entries.Clear();
        foreach (var pair in _lootSet.loot)
        {
            var gameObject = Singleton<DataManager>.instance.lootConfigurationData.lootSetListingEntryPrefab.Spawn(_entryContainer);
            var entry = gameObject.GetComponent<LootSetListingEntry>();
            entry.Initialize(this, pair.Key, pair.Value);
            _entries.Add(entry);
        }
    }
}

public class LootSetListingEntry : MonoBehaviour
{
    [SerializeField]
    private Text _description;

    [SerializeField]
    private Image _image;

    internal void Initialize(LootSetListing listing, LootType type, object amountOrData)
    {
        _image.sprite = type.displaySprite;
        _description.text = type.GetListingDescription(amountOrData);
    }
}
