// Stand-in for Endgame's ListView for Unity (Endgame): the rows of a ListView; adding or clearing lays the list out again.
using System.Collections.Generic;

namespace Endgame
{
    public class ListViewItemCollection
    {
        private readonly ListView _owner;
        private readonly List<ListViewItem> _items = new List<ListViewItem>();

        internal ListViewItemCollection(ListView owner)
        {
            _owner = owner;
        }

        public int Count { get { return _items.Count; } }

        public ListViewItem this[int index] { get { return _items[index]; } }

        public void Add(ListViewItem item)
        {
            _items.Add(item);
            _owner.LayoutChanged();
        }

        public void Clear()
        {
            List<ListViewItem> removed = new List<ListViewItem>(_items);
            _items.Clear();
            _owner.ItemsRemoved(removed);
            _owner.LayoutChanged();
        }
    }
}
