/*
 * Builds the store's trunk cards for the current season. Setup keeps only the crates whose type
 * has an entry in the inspector table, instantiates that entry's prefab for each one, sorts the
 * cards by crate rank and parents them under the container in that order. _list holds the created
 * cards, and the ranking, lookup and screen-enter calls all work from it; the notification refresh
 * walks the container's children instead. Setup appends to _list, so Clear has to run before a
 * second Setup or the earlier cards stay listed.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System;
using System.Collections.Generic;
using SoltaVex.Services.Ads;
using SoltaVex;
using GoogleMobileAds.Api;
using DG.Tweening.Plugins;
using SoltaVex.Services.Analytics;

public class StoreTrunkList : MonoBehaviour
{
    #region Editor variables
    [SerializeField]
    GameObject _titlePanel;
    [SerializeField]
    Transform _trunkContainer;
    [SerializeField]
    SupportedCrateType[] _supportedCrateTypes;
    #endregion

    #region Private variables
    /// <summary>
    /// Cards created by Setup, in ranked order once Setup finishes; Clear empties it.
    /// </summary>
    List<IStoreTrunkCardDisplay> _list = new List<IStoreTrunkCardDisplay>();
    #endregion

    #region Public functions
    public void Setup(Action<CrateData> callback)
    {
        GameObject container;
        List<SeasonData.SeasonalStoreCrateData> supportedCrates = SeasonService.instance.currentSeasonData.storeTrunkCrates.FindAll(crate => IsTypeSupported(crate.crateData.crateType));
        foreach (SeasonData.SeasonalStoreCrateData crate in supportedCrates)
        {
            // A supported type whose table entry has no prefab gives null here, so that crate gets
            // no card and is skipped.
            GameObject prefab = GetPrefabForType(crate.crateData.crateType);
            if (prefab != null)
            {
                container = GameObject.Instantiate(prefab);
                IStoreTrunkCardDisplay trunkCardDisplay = container.GetComponent<IStoreTrunkCardDisplay>();
                trunkCardDisplay.Setup(crate, callback);
                _list.Add(trunkCardDisplay);
            }
        }

        if (_list.Count > 1)
            _list.Sort(CompareTrunkTypes);

        // Cards are parented only after the sort, so their sibling order, and with it their layout
        // order, follows the ranking; worldPositionStays false keeps the prefab's local layout
        // values.
        for (int i = 0; i < _list.Count; i++)
        {
            container = _list[i].gameObject;
            container.transform.SetParent(_trunkContainer, false);
        }

        // This counts supported crates, not created cards, so the title still shows when every
        // matching entry lacked a prefab.
        _titlePanel.SetActive(supportedCrates.Count > 0);
    }

    /// <summary>
    /// Compares two trunk objects to rank their order. StoreLegendary, StoreGold, StoreSilver, StoreBronze, Timer, Cash, then Breakpoint
    /// </summary>
    private int CompareTrunkTypes(IStoreTrunkCardDisplay card1, IStoreTrunkCardDisplay card2)
    {
        // Each pair of checks below returns as soon as either side holds the higher rank. For
        // StoreGold against Timer, neither is StoreLegendary and the first is StoreGold, so the
        // result is -1 and the Gold card sorts first.
        var firstCrateType = card1.GetCrateData().crateType;
        var secondCrateType = card2.GetCrateData().crateType;

        if (firstCrateType == secondCrateType)
        {
            return 0;
        }

        if (firstCrateType == CrateType.StoreLegendary)
        {
            return -1;
        }

        if (secondCrateType == CrateType.StoreLegendary)
        {
            return 1;
        }

        if (firstCrateType == CrateType.StoreGold)
        {
            return -1;
        }

        if (secondCrateType == CrateType.StoreGold)
        {
            return 1;
        }

        if (firstCrateType == CrateType.StoreSilver)
        {
            return -1;
        }

        if (secondCrateType == CrateType.StoreSilver)
        {
            return 1;
        }

        if (firstCrateType == CrateType.StoreBronze)
        {
            return -1;
        }

        if (secondCrateType == CrateType.StoreBronze)
        {
            return 1;
        }

        if (firstCrateType == CrateType.Timer)
        {
            return -1;
        }

        if (secondCrateType == CrateType.Timer)
        {
            return 1;
        }

        if (firstCrateType == CrateType.Cash)
        {
            return -1;
        }

        if (secondCrateType == CrateType.Cash)
        {
            return 1;
        }

        if (firstCrateType == CrateType.Breakpoint)
        {
            return -1;
        }

        if (secondCrateType == CrateType.Breakpoint)
        {
            return 1;
        }

        // Two types missing from the ranking compare equal, and any ranked type sorts ahead of
        // them; List.Sort is not stable, so equal cards may end up in any relative order.
        return 0;
    }

    public void UpdateNotifications()
    {
        // This reads the container rather than _list, and GetComponentsInChildren skips inactive
        // objects by default, so hidden cards are not updated.
        IStoreTrunkCardDisplay[] trunkCards = _trunkContainer.GetComponentsInChildren<IStoreTrunkCardDisplay>();
        foreach (IStoreTrunkCardDisplay trunk in trunkCards)
        {
            trunk.UpdateNotifications();
        }
    }

    public void Clear()
    {
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; without SetParent(null), childCount would never drop and this loop would not
        // end.
        while (_trunkContainer.childCount > 0)
        {
            GameObject go = _trunkContainer.GetChild(0).gameObject;
            go.transform.SetParent(null);
            GameObject.Destroy(go);
        }

        _list.Clear();
    }

    public bool IsTypeSupported(CrateType crateType)
    {
        // Linear scan of the inspector table, where the first entry with a matching type decides.
        foreach (SupportedCrateType entry in _supportedCrateTypes)
        {
            if (crateType == entry.type)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Private functions
    private GameObject GetPrefabForType(CrateType crateType)
    {
        // If one type has several entries, the first entry's prefab is used.
        foreach (SupportedCrateType entry in _supportedCrateTypes)
        {
            if (crateType == entry.type)
            {
                return entry.prefab;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first card whose crate type matches, or the first card with crate data when
    /// BaseCrateType is asked for; cards with null data are ignored. When nothing matches and
    /// anyTrunkIfNotFound is true, it returns the first card with data, which after sorting is the
    /// highest-ranked one. With cards [StoreGold, Timer], asking for Cash gives the Gold card, or
    /// null if the flag is false. An empty _list gives null either way.
    /// </summary>
    public GameObject GetTrunkObjectForType(CrateType crateType, bool anyTrunkIfNotFound = true)
    {
        GameObject card = null;
        GameObject anyCard = null;

        int i;
        for(i = 0; i < _list.Count; i++)
        {
            IStoreTrunkCardDisplay display = _list[i];
            CrateData data = display.GetCrateData();

            if (data != null)
            {
                if (anyCard == null)
                {
                    anyCard = display.gameObject;
                }
                if (data.crateType == crateType || crateType == CrateType.BaseCrateType)
                {
                    card = display.gameObject;
                    break;
                }
            }
        }

        if (card == null && anyTrunkIfNotFound)
        {
            card = anyCard;
        }

        return card;
    }

    /// <summary>
    /// Forwards to every card created by Setup, in ranked order.
    /// </summary>
    public void OnScreenEnter()
    {
        for (int listIndex = 0; listIndex < _list.Count; listIndex++)
        {
            _list[listIndex].OnScreenEnter();
        }
    }

    /// <summary>
    /// One inspector row that maps a crate type to the card prefab used for it.
    /// </summary>
    [Serializable]
    class SupportedCrateType
    {
        [SerializeField]
        CrateType _type;
        [SerializeField]
        GameObject _prefab;

        public CrateType type { get { return _type; } }
        public GameObject prefab { get { return _prefab; } }
    }
    #endregion
}
