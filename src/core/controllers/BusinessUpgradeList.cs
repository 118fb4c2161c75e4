/*
 * Builds one upgrade panel per business and hands the same callback to every panel. The flag
 * chooses between the businesses active in the current season and every business not active in it.
 * Panels are tracked both as container children and in a list: Clear empties both, OnScreenEnter
 * refreshes the listed panels, and the lookup searches the container children.
 */
using UnityEngine;

public class BusinessUpgradeList : MonoBehaviour
{
    [SerializeField] private Transform _businessUpgradeContainer = null;
	[SerializeField] private GameObject _businessUpgradePrefab = null;
    /// <summary>
    /// True lists the season's active businesses; false lists all the remaining ones.
    /// </summary>
    [SerializeField] private bool _showActiveBusinesses = false;

    private System.Collections.Generic.List<BusinessUpgradePanelItem> _panelItems = new System.Collections.Generic.List<BusinessUpgradePanelItem>();

	public void Setup(System.Action<Business> callback)
    {
        var businessData = new System.Collections.Generic.List<BusinessData>();
        if (_showActiveBusinesses)
        {
            foreach (ActiveBusinessData typeData in SeasonService.instance.currentSeasonData.activeBusinesses)
            {
                businessData.Add(typeData.businessData);
            }
        }
        else
        {
            foreach(BusinessData currentBusinessData in SoltaVex.Singleton<DataManager>.instance.allBusinessDatas)
            {
                if (!SeasonService.instance.currentSeasonData.IsBusinessActive(currentBusinessData))
                {
                    businessData.Add(currentBusinessData);
                }
            }
        }
        

        foreach (BusinessData bd in businessData)
        {
            BusinessUpgradePanelItem panelItem = Instantiate(_businessUpgradePrefab).GetComponent<BusinessUpgradePanelItem>();
            panelItem.Setup(UserData.current.GetBusinessFromBusinessData(bd), callback);

            // Passing false keeps the prefab's local layout values instead of its world position
            // under the new parent.
            panelItem.transform.SetParent(_businessUpgradeContainer, false);

            _panelItems.Add(panelItem);
        }
    }

    public void Clear()
    {
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame. Without SetParent(null), childCount would never drop and this loop would not
        // end.
        while(_businessUpgradeContainer.childCount > 0)
        {
            GameObject obj = _businessUpgradeContainer.GetChild(0).gameObject;
            obj.transform.SetParent(null);
            Destroy(obj);
        }
        _panelItems.Clear();
    }

    public void OnScreenEnter()
    {
        foreach (BusinessUpgradePanelItem panelItem in _panelItems)
        {
            panelItem.OnScreenEnter();
        }
    }

    public BusinessUpgradePanelItem GetBusinessPanelItemFromBusinessData(BusinessData businessData)
    {
        foreach (Transform child in _businessUpgradeContainer)
        {
            BusinessUpgradePanelItem businessUpgradePanelItem = child.gameObject.GetComponent("BusinessUpgradePanelItem") as BusinessUpgradePanelItem;
            // Children without a panel component are skipped. The first panel whose business uses
            // the given data is returned.
            if (businessUpgradePanelItem != null && businessUpgradePanelItem.business.businessData == businessData)
            {
                return businessUpgradePanelItem;
            }
        }
        SoltaVex.Services.Debugging.Debug.LogWarning("No Business Upgrade Panel Item found");
        return null;
    }
}
