/*
 * Builds one background panel per business, walking the list from last to first. The top entries
 * get end-cap prefabs and the rest get regular prefabs by index. Each instance is parented under
 * _mapBGContainer and recorded in _mapPanelBGList. Setup adds children without removing earlier
 * ones, while Clear destroys everything in the container.
 */
using System.Collections.Generic;
using UnityEngine;
public class MapScreenPanelBGList : MonoBehaviour
{
    /// <summary>
    /// These are indices into the end-panel prefab list. Each style has a LEFT entry, chosen at
    /// even business indices, and a RIGHT entry, chosen at odd ones.
    /// </summary>
    public const int PANEL_BG_END_DIRT_LEFT   = 0;
    public const int PANEL_BG_END_DIRT_RIGHT  = 1;
    public const int PANEL_BG_END_CLEAN_LEFT  = 2;
    public const int PANEL_BG_END_CLEAN_RIGHT = 3;
    public const int PANEL_BG_END_FENCE_LEFT  = 4;
    public const int PANEL_BG_END_FENCE_RIGHT = 5;

    [SerializeField] Transform _mapBGContainer;
    [SerializeField, SoltaVex.Core.WeakReference] AssetReferenceBusinessData _oilRefineryBusinessData;

    MapPanelPrefabList _mapPanelBGPrefabList;
    MapPanelPrefabList _mapEndPanelBGPrefabList;
    /// <summary>
    /// Holds the instances in creation order, so the last business's panel comes first.
    /// </summary>
    List<RectTransform> _mapPanelBGList = new List<RectTransform>();

    public void Setup(List<BusinessData> businessList)
    {
        _mapPanelBGPrefabList    = DataManager.instance.mapConfigurationData.mapPanelBGPrefabs;
        _mapEndPanelBGPrefabList = DataManager.instance.mapConfigurationData.mapPanelBGEndPrefabs;
        _mapPanelBGList.Clear();

        // Whether the last business is the oil refinery decides whether the exit panel uses the
        // clean or the dirt style. An empty list throws here.
        BusinessData data = businessList[businessList.Count - 1];
        bool foundOilRefinery = (data == _oilRefineryBusinessData.asset);

        //Get the Oil Refinery
        bool needsEnd = true;
        // Example with 5 businesses and the refinery last: index 4 gets fence-left, index 3 (the
        // first non-refinery entry) gets clean-right, and indices 2, 1 and 0 get regular prefabs
        // 2, 1 and 0. Without a refinery, index 4 gets dirt-left and the rest are regular.
        for (int index = businessList.Count - 1; index >= 0; --index)
        {
            GameObject bgPanelPrefab = null;

            data = businessList[index];
            if(data == _oilRefineryBusinessData.asset)
            {
                if (index % 2 == 0)
                {
                    bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_FENCE_LEFT];
                }
                else
                {
                    bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_FENCE_RIGHT];
                }
            }
            else if (needsEnd) //We need the Junkyard Exit Panel
            {
                needsEnd = false;
                if(foundOilRefinery)
                {
                    if (index % 2 == 0)
                    {
                        bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_CLEAN_LEFT];
                    }
                    else
                    {
                        bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_CLEAN_RIGHT];
                    }
                }
                else
                {
                    if (index % 2 == 0)
                    {
                        bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_DIRT_LEFT];
                    }
                    else
                    {
                        bgPanelPrefab = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_DIRT_RIGHT];
                    }
                }
            }
            else //Regular panels
            {
                // The regular prefab list is indexed by business index, so it needs an entry for
                // every index below the end panel.
                bgPanelPrefab = _mapPanelBGPrefabList.assetPrefabsList[index];
            }

            RectTransform bg = Instantiate(bgPanelPrefab).GetComponent<RectTransform>();
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            bg.transform.SetParent(_mapBGContainer, false);

            _mapPanelBGList.Add(bg);
        }
    }

    public void Clear()
    {
        // Destroy is deferred to the end of the frame. Detaching first makes childCount drop
        // immediately; without it this loop would never end.
        while (_mapBGContainer.childCount > 0)
        {
            GameObject child = _mapBGContainer.GetChild(0).gameObject;
            child.transform.SetParent(null);
            Destroy(child);
        }
    }
}
