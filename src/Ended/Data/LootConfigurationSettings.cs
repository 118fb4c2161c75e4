/*
 * Holds loot configuration: explosion sprite limits, the list of loot types with a lookup by name,
 * three named loot types, and two prefabs with a pool size. When the runtime loads, it subscribes
 * a one-shot handler to DataManager.onInitialized. That handler creates an object pool for the
 * loot item prefab, sized by the maximum explosion sprites, and one for the listing entry prefab,
 * sized by its pool count.
 */
using SoltaVex;
using SoltaVex.Core;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;

[CreateAssetMenu]
public class LootConfigurationSettings : ScriptableObject
{
  [SerializeField]
  private int _maxExplosionSprites, _maxSingleExplosionSprites;

  [SerializeField, ScriptableObjectInspector(true, true)]
  private List<LootType> _lootTypes;
  /// <summary>
  /// Built lazily on the first GetLootType call and not serialized.
  /// </summary>
  private Dictionary<string, LootType> _lootTypeLookup;

  [SerializeField]
  private LootType _cashType;

  [SerializeField]
  private LootType _hashcoinsType;

  [SerializeField]
  private LootType _cardType;

  [SerializeField]
  private GameObject _lootItemPrefab, _lootSetListingEntryPrefab;

  [SerializeField]
  private int _lootSetListingEntryPoolCount;

  public int maxExplosionSprites 
  {
    get { return _maxExplosionSprites; }
  }

  public int maxSingleExplosionSprites 
  {
    get { return _maxSingleExplosionSprites; }
  }

  public LootType GetLootType(string name)
  {
    // Built once, so later edits to _lootTypes are not reflected. Null entries are skipped, and a
    // duplicate name makes ToDictionary throw.
    if (_lootTypeLookup == null)
        _lootTypeLookup = _lootTypes.Where(x => x != null).ToDictionary(x => x.name, x => x);

    // An unknown name throws KeyNotFoundException instead of returning null.
    return _lootTypeLookup[name];
  }

  public LootType cashType
  {
    get { return _cashType; }
  }
  public LootType hashcoinsType
  {
    get { return _hashcoinsType; }
  }
  public LootType cardType
  {
    get { return _cardType; }
  }

  public ReadOnlyCollection<LootType> lootTypes { get { return _lootTypes.AsReadOnly(); } }

  public GameObject lootItemPrefab
  { 
    get { return _lootItemPrefab; }
  }

  public GameObject lootSetListingEntryPrefab
  { 
    get { return _lootSetListingEntryPrefab; }
  }

  public int lootSetListingEntryPoolCount
  { 
    get { return _lootSetListingEntryPoolCount; }
  }

  [RuntimeInitializeOnLoadMethod]
  private static void OnRuntimeInitialize()
  {
    // Starts as null so the lambda can refer to its own variable and unsubscribe itself after
    // running once.
    System.Action poolAction = null;
    poolAction = () =>
    {
        // The pool sizes and prefabs come from the instance held by DataManager, because the
        // static method has no instance of its own.
        var settings = DataManager.instance.lootConfigurationData;

        ObjectPoolExtensions.CreatePool(settings._lootItemPrefab, settings._maxExplosionSprites);
        ObjectPoolExtensions.CreatePool(settings._lootSetListingEntryPrefab, settings._lootSetListingEntryPoolCount);

        DataManager.instance.onInitialized -= poolAction;
    };

    DataManager.instance.onInitialized += poolAction;
  }
}
