/*
 * Creates one clickable MapPanelItem per business and answers lookups over them. Setup clears old
 * panels, then walks the businesses first to last. It classifies each as normal, end (last in the
 * list) or oil refinery, and alternates orientation by index. AddMapItem picks the prefab, inserts
 * the instance as the first child and calls MapPanelItem.Setup. The other methods forward events
 * to every panel or search _mapPanelList, which keeps business order.
 */
using System.Collections.Generic;
using UnityEngine;
public class MapScreenPanelList : MonoBehaviour
{
    /// <summary>
    /// The refinery check runs before the last-index check, so a refinery in the last slot gets the
    /// refinery prefab, not the end prefab.
    /// </summary>
    public const int PANEL_TYPE_NORMAL    = 0;
    public const int PANEL_TYPE_END       = 1;
    public const int PANEL_TYPE_OIL_REFINERY = 2;

    [SerializeField] MapScreen _mapScreen;
    [SerializeField] Transform _mapBusinessContainer;
    [SoltaVex.Core.WeakReference] [SerializeField] AssetReferenceBusinessData _oilRefineryBusinessData;

    MapPanelPrefabList _mapPanelItemPrefabList;
    MapPanelPrefabList _mapPanelItemEndPrefabList;
    List<MapPanelItem> _mapPanelList = new List<MapPanelItem>();

    /// <summary>
    /// Returns the internal list itself, so changes made by callers alter this component's state.
    /// </summary>
    public List<MapPanelItem> mapPanelList { get { return _mapPanelList; } }

    public void Setup(List<BusinessData> businessList)
    {
        // A null list returns before Clear, leaving the existing panels in place.
        if (businessList == null) { return; }

        Clear();

        _mapPanelItemPrefabList    = DataManager.instance.mapConfigurationData.mapPanelItemPrefabs;
        _mapPanelItemEndPrefabList = DataManager.instance.mapConfigurationData.mapPanelItemEndPrefabs;

        for (int i = 0; i < businessList.Count; ++i)
        {
            int panelType = PANEL_TYPE_NORMAL;
            if (businessList[i] == _oilRefineryBusinessData.asset)
                panelType = PANEL_TYPE_OIL_REFINERY;
            else if (i == businessList.Count - 1)
                panelType = PANEL_TYPE_END;

            // Even indices face Right and odd ones face Left: index 0 is Right, index 1 is Left.
            MapPanelItem.BusinessOrientation businessOrientation = (i % 2 == 0 ? MapPanelItem.BusinessOrientation.Right : MapPanelItem.BusinessOrientation.Left);
            AddMapItem(businessList[i], businessOrientation, panelType);
        }
    }
    public void OnScreenEnter(Business upgradedBusiness)
    {
        foreach (MapPanelItem item in _mapPanelList)
        {
            item.OnScreenEnter(upgradedBusiness);
        }
    }

    void AddMapItem(BusinessData businessData, MapPanelItem.BusinessOrientation orientation, int panelType)
    {
        GameObject prefab = null;
        if (panelType == PANEL_TYPE_OIL_REFINERY)
        {
            if(orientation == MapPanelItem.BusinessOrientation.Left)
            {
                // Refinery panels use entries 3 (Left) and 2 (Right) of the end prefab list. End
                // panels use entries 1 (Left) and 0 (Right) of the regular item list.
                prefab = _mapPanelItemEndPrefabList.assetPrefabsList[3];
            }
            else
            {
                prefab = _mapPanelItemEndPrefabList.assetPrefabsList[2];
            }
        }
        else if (panelType == PANEL_TYPE_END)
        {
            if (orientation == MapPanelItem.BusinessOrientation.Left)
            {
                prefab = _mapPanelItemPrefabList.assetPrefabsList[1];
            }
            else
            {
                prefab = _mapPanelItemPrefabList.assetPrefabsList[0];
            }
        }
        else
        {
            // Clear detaches children immediately, so childCount here equals the number of panels
            // already added in this Setup, which matches the business index.
            prefab = _mapPanelItemPrefabList.assetPrefabsList[_mapBusinessContainer.childCount];
        }

        // A null prefab adds nothing to _mapPanelList, so later list positions would no longer
        // match business indices.
        if(prefab != null)
        {
            GameObject panelObj = Instantiate(prefab);
            panelObj.transform.SetParent(_mapBusinessContainer, false);
            // Each new panel goes before the earlier ones. The hierarchy therefore runs from last
            // business to first, while _mapPanelList stays in business order.
            panelObj.transform.SetAsFirstSibling();

            MapPanelItem newPanel = panelObj.GetComponent<MapPanelItem>();
            newPanel.Setup(businessData, orientation, _mapScreen);

            _mapPanelList.Add(newPanel);
        }
    }

    /// <summary>
    /// Returns the first panel whose businessData equals the argument, or null when none matches.
    /// </summary>
    public MapPanelItem GetMapPanelItem(BusinessData businessData)
    {
        foreach (MapPanelItem mapItem in _mapPanelList)
        {
            if (mapItem.businessData == businessData)
            {
                return mapItem;
            }
        }

        return null;
    }

    public MapPanelItem GetMapPanel(BusinessData businessData)
    {
        foreach (MapPanelItem panelItem in _mapPanelList)
        {
            if (panelItem.businessData == businessData)
            {
                return panelItem;
            }
        }

        return null;
    }

    public GameObject GetNthBusinessPanel(int index)
    {
        // Returns null for an index at or past the end of the list.
        if (_mapPanelList.Count > index)
        {
            return _mapPanelList[index].gameObject;
        }
        return null;
    }
    
    public void AllowUpgradeAnimsOnPanels(bool allowAnim)
    {
        foreach (MapPanelItem panel in _mapPanelList)
        {
            panel.AllowUpgradeAnimation(allowAnim);
        }
    }

    public List<MapPanelItem> GetMapPanelList(CharacterData characterData)
    {
        List<MapPanelItem> mapPanelList = new List<MapPanelItem>();

        foreach (MapPanelItem mapPanel in _mapPanelList)
        {
            // A character with affectAllBusinesses matches every panel. Otherwise a panel matches
            // only when its business lists the character among its associatedCharacters.
            if (characterData.affectAllBusinesses || mapPanel.businessData.associatedCharacters.Contains(characterData))
                mapPanelList.Add(mapPanel);
        }

        return mapPanelList;
    }

    public void Clear()
    {
        // The list is emptied before the objects are destroyed. Children are detached first so the
        // while loop sees childCount fall.
        _mapPanelList.Clear();

        while (_mapBusinessContainer.childCount > 0)
        {
            GameObject child = _mapBusinessContainer.GetChild(0).gameObject;
            child.transform.SetParent(null);
            Destroy(child);
        }
    }
}
