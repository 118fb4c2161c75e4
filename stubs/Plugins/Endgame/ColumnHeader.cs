// Stand-in for Endgame's ListView for Unity (Endgame): a column of a ListView, with its title and width in pixels.
namespace Endgame
{
    public class ColumnHeader
    {
        public string Text { get; set; }
        public int Width { get; set; }
    }
}
