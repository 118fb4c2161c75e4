/*
 * Item button that caches the ListPanelItemBase on its own GameObject during Awake, so ListBase
 * can hand row data to it.
 */
using Endgame;
using UnityEngine;

public class ListViewItemButtonBase : ItemButton
{
    private ListPanelItemBase _listItem;
    public ListPanelItemBase listItem
    {
        get
        {
            return _listItem;
        }
    }

	protected override void Awake ()
	{
	    base.Awake ();

		_listItem = GetComponent<ListPanelItemBase> ();
	}
}
