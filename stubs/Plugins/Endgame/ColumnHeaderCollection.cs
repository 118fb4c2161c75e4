// Stand-in for Endgame's ListView for Unity (Endgame): the columns of a ListView.
using System.Collections.Generic;

namespace Endgame
{
    public class ColumnHeaderCollection
    {
        private readonly List<ColumnHeader> _columns = new List<ColumnHeader>();

        public int Count { get { return _columns.Count; } }

        public ColumnHeader this[int index] { get { return _columns[index]; } }

        public ColumnHeader Add(string text)
        {
            ColumnHeader column = new ColumnHeader { Text = text };
            _columns.Add(column);
            return column;
        }
    }
}
