using System.Collections;
using System.Collections.Generic;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;

[CreateAssetMenu]
public class MapPanelPrefabList : ScriptableObject
{
    // this is the cached list of prefabs loaded
    [System.NonSerialized]
    private List<GameObject> _cachedPrefabs;

    // this is the list specifying the prefabs to be used
    [SerializeField, SoltaVex.Core.WeakReference]
    private List<AssetReferencePrefab> _assetPrefabsList = new List<AssetReferencePrefab>();

    public List<GameObject> assetPrefabsList {
        get => _cachedPrefabs;
    }

    // this is the preloader
    public Coroutine Preload()
    {
        return TaskManager.CreateTask(PreloadCoroutine()).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
        _cachedPrefabs = new List<GameObject>(_assetPrefabsList.Count);

        foreach (var assetPrefab in _assetPrefabsList)
        {
            yield return assetPrefab.LoadAsyncCoroutine(null);
            _cachedPrefabs.Add(assetPrefab.asset);
        }
    }
}
