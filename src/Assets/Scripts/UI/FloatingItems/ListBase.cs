/*
 * Wraps an Endgame ListView as a single-column list whose rows are filled only when they scroll
 * into view. Start hooks the visibility event and creates one column as wide as this object.
 * Initialize takes the row prefab and its height from the panel prefab, then SetData adds one item
 * per element, keeping the element in the item's Tag. OnItemBecameVisible passes that Tag to the
 * row's ListPanelItemBase and refreshes it. Clear saves the scroll value before emptying, so a
 * later SetData with maintainScrollPosition can restore it.
 */
using Endgame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListBase : MonoBehaviour
{
    [SerializeField]
    protected ListView _listView = null;

    protected float _verticalScrollValue = 0;

    protected virtual void Start()
    {
        _listView.ItemBecameVisible += OnItemBecameVisible;

        // Suspending layout batches the column setup into a single layout pass on ResumeLayout.
        _listView.SuspendLayout();

        _listView.Columns.Add(string.Empty);
        // The int cast truncates, so a width of 320.6 gives a 320-pixel column.
        _listView.Columns[0].Width = (int)(GetComponent<RectTransform>().sizeDelta.x);

        _listView.ResumeLayout();
    }

    public virtual void Initialize<T>(IEnumerable<T> data, GameObject panelPrefab, bool maintainScrollPosition)
    {
        _listView.ItemButtonHeight = (int)(panelPrefab.GetComponent<RectTransform>().sizeDelta.y);
        _listView.ItemButtonPrefab = panelPrefab.gameObject;

        SetData(data, maintainScrollPosition);
    }
    
    public virtual void Clear()
    {
        // A NaN scroll value is stored as 0 so that the later restore receives a real number.
        _verticalScrollValue = !float.IsNaN(_listView.verticalScrollValue) ? _listView.verticalScrollValue : 0;
        _listView.Items.Clear();
    }

    /// <summary>
    /// Items are appended to whatever the list already holds; Clear must be called first to replace
    /// the contents.
    /// </summary>
    protected virtual void SetData<T>(IEnumerable<T> data, bool maintainScrollPosition)
    {
        _listView.SuspendLayout();

        foreach (var item in data)
            AddItem(item);

        _listView.ResumeLayout();

        if(maintainScrollPosition)
        {
            // The saved value is inverted when written back: a saved 0.25 sets the scroll bar to
            // 0.75.
            _listView.SetVerticalScrollBarValue(1f - _verticalScrollValue);            
        }        
    }

    public virtual void AddItem<T>(T itemData)
    {
        ListViewItem newItem = new ListViewItem();
        newItem.Tag = itemData;
        _listView.Items.Add(newItem);
    }
    
    protected virtual void OnItemBecameVisible(Endgame.ListViewItem item)
    {
        // Assumes the row prefab carries a ListViewItemButtonBase whose GameObject also has a
        // ListPanelItemBase.
        ListViewItemButtonBase listItemButton = item.ItemButtonInHierarchy as ListViewItemButtonBase;
        ListPanelItemBase panelItem = listItemButton.listItem;
        panelItem.SetData(item.Tag);
        panelItem.Refresh();
    }

}
