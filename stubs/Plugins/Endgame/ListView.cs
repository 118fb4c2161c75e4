// Stand-in for Endgame's ListView for Unity (Endgame): a scrolling list of rows; each row gets a button made from ItemButtonPrefab and is reported through ItemBecameVisible.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Endgame
{
    public class ListView : MonoBehaviour
    {
        private ColumnHeaderCollection _columns;
        private ListViewItemCollection _items;
        private int _layoutSuspensions;
        private float _verticalScrollValue;

        /// <summary>Raised when a row's button has been made and the row can show its data.</summary>
        public event Action<ListViewItem> ItemBecameVisible;

        public ColumnHeaderCollection Columns
        {
            get
            {
                if (_columns == null)
                {
                    _columns = new ColumnHeaderCollection();
                }
                return _columns;
            }
        }

        public ListViewItemCollection Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ListViewItemCollection(this);
                }
                return _items;
            }
        }

        public int ItemButtonHeight { get; set; }

        public GameObject ItemButtonPrefab { get; set; }

        /// <summary>Scroll position, 0 at the top and 1 at the bottom.</summary>
        public float verticalScrollValue { get { return _verticalScrollValue; } }

        public void SetVerticalScrollBarValue(float value)
        {
            _verticalScrollValue = Mathf.Clamp01(value);
        }

        /// <summary>Holds back laying out rows until the matching ResumeLayout.</summary>
        public void SuspendLayout()
        {
            _layoutSuspensions++;
        }

        public void ResumeLayout()
        {
            if (_layoutSuspensions > 0)
            {
                _layoutSuspensions--;
            }
            LayoutChanged();
        }

        internal void LayoutChanged()
        {
            if (_layoutSuspensions > 0 || ItemButtonPrefab == null)
            {
                return;
            }

            // Nothing is drawn here, so every row counts as visible: each row without a button gets one.
            List<ListViewItem> shown = new List<ListViewItem>();
            for (int i = 0; i < Items.Count; i++)
            {
                ListViewItem item = Items[i];
                if (item.ItemButtonInHierarchy == null)
                {
                    item.ItemButtonInHierarchy = CreateButton(item, i);
                    shown.Add(item);
                }
            }

            foreach (ListViewItem item in shown)
            {
                ItemBecameVisible?.Invoke(item);
            }
        }

        internal void ItemsRemoved(List<ListViewItem> removed)
        {
            foreach (ListViewItem item in removed)
            {
                if (item.ItemButtonInHierarchy != null)
                {
                    Destroy(item.ItemButtonInHierarchy.gameObject);
                    item.ItemButtonInHierarchy = null;
                }
            }
        }

        private ItemButton CreateButton(ListViewItem item, int row)
        {
            GameObject buttonObject = Instantiate(ItemButtonPrefab, transform);
            buttonObject.name = ItemButtonPrefab.name + " " + row;

            RectTransform rectTransform = buttonObject.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.anchoredPosition = new Vector2(0f, -row * ItemButtonHeight);
            }

            ItemButton button = buttonObject.GetComponent<ItemButton>();
            if (button == null)
            {
                button = buttonObject.AddComponent<ItemButton>();
            }
            button.Item = item;
            return button;
        }
    }
}
