/*
 * Toggles a footprint image and, as an IDuplicationListener, moves itself to be the first child of
 * its enclosing MapPanelItem before duplication, restoring its former parent and sibling index
 * afterwards.
 */
using UnityEngine;

public class BusinessFootprintImage : MonoBehaviour, IDuplicationListener
{
	[SerializeField] GameObject _imageGO;

    private int _indexInHierarchy;
    private MapPanelItem _mapPanelItem;
    private Transform _parent;

    public void TurnOff()
    {
        _imageGO.SetActive(false);
    }

    public void TurnOn()
    {
        _imageGO.SetActive(true);
    }

	#region Implementations of IDuplicationListener
	
	public void OnBeforeDuplicate()
    {
        _mapPanelItem = GetComponentInParent<MapPanelItem>();

        if(_mapPanelItem != null)
        {
            _indexInHierarchy = transform.GetSiblingIndex();
            _parent = transform.parent;
            transform.SetParent(_mapPanelItem.transform);
            transform.SetAsFirstSibling();
        }
    }

    public void OnAfterDuplicate()
    {
        // Restores only when OnBeforeDuplicate found a MapPanelItem, so the two calls must come as
        // a pair.
        if(_mapPanelItem != null)
        {
            transform.SetParent(_parent);
            transform.SetSiblingIndex(_indexInHierarchy);
        }
    }
    #endregion
}
