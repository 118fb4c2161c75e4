/*
 * Holds the map's breakpoint prefabs, its sequence delay and four weakly referenced panel prefab
 * lists. The panel lists are read through their loaded asset, so Preload has to run and finish
 * before those getters are used. Preload wraps one coroutine in a TaskManager task that first
 * awaits the async load of each of the four references and then awaits each loaded list's own
 * Preload.
 */
using SoltaVex.Core;
using SoltaVex.ThirdParty.TaskManager;
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Map")]
public class MapConfigurationData : ScriptableObject
{
    [SerializeField]
    private GameObject _cashBreakpointPrefab;
    [SerializeField]
    private GameObject _liquorBreakpointPrefab;
    [SerializeField]
    private GameObject _cardBreakpointPrefab;
    /// <summary>
    /// The four panel lists are weak references: the getters below return whatever the reference
    /// has loaded, not a direct serialized object.
    /// </summary>
    [SerializeField]
    [WeakReference]
    private AssetReferenceMapPanelPrefabList _mapPanelItemPrefabs;
    [WeakReference]
    [SerializeField]
    private AssetReferenceMapPanelPrefabList _mapPanelItemEndPrefabs;
    [WeakReference]
    [SerializeField]
    private AssetReferenceMapPanelPrefabList _mapPanelBGPrefabs;
    [WeakReference]
    [SerializeField]
    private AssetReferenceMapPanelPrefabList _mapPanelBGEndPrefabs;

    [SerializeField]
    private float _breakpointSequenceDelay = 0.25f;

    public GameObject cashBreakpointPrefab { get { return _cashBreakpointPrefab; } }
    public GameObject liquorBreakpointPrefab { get { return _liquorBreakpointPrefab; } }
    public GameObject cardBreakpointPrefab { get { return _cardBreakpointPrefab; } }

    public float breakPointSequenceDelay { get { return _breakpointSequenceDelay; } }

    public MapPanelPrefabList mapPanelItemPrefabs { get { return _mapPanelItemPrefabs.asset; } }
    public MapPanelPrefabList mapPanelItemEndPrefabs { get { return _mapPanelItemEndPrefabs.asset; } }
    public MapPanelPrefabList mapPanelBGPrefabs { get { return _mapPanelBGPrefabs.asset; } }
    public MapPanelPrefabList mapPanelBGEndPrefabs { get { return _mapPanelBGEndPrefabs.asset; } }


    /// <summary>
    /// Callers can yield on the returned Coroutine to wait until all four lists are loaded and
    /// preloaded.
    /// </summary>
    public Coroutine Preload()
    {
        return TaskManager.CreateTask(PreloadCoroutine()).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
        // All four loads are awaited one after another before any list is touched, because the
        // second group dereferences .asset on each reference.
        yield return _mapPanelItemPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelItemEndPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelBGPrefabs.LoadAsyncCoroutine();
        yield return _mapPanelBGEndPrefabs.LoadAsyncCoroutine();

        // Each list's Preload runs only after its asset has been loaded, in the same order as the
        // loads above.
        yield return _mapPanelItemPrefabs.asset.Preload();
        yield return _mapPanelItemEndPrefabs.asset.Preload();
        yield return _mapPanelBGPrefabs.asset.Preload();
        yield return _mapPanelBGEndPrefabs.asset.Preload();
    }
}
