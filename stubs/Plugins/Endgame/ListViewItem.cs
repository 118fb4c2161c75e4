// Stand-in for Endgame's ListView for Unity (Endgame): one row of a ListView, carrying the caller's data in Tag.
namespace Endgame
{
    public class ListViewItem
    {
        public object Tag { get; set; }

        /// <summary>The button that shows this item, once the ListView has laid it out; otherwise null.</summary>
        public ItemButton ItemButtonInHierarchy { get; internal set; }
    }
}
