// Stand-in for the Gardens Point Parser Generator runtime (QUT.Gppg): the one piece its runtime files in the game lack, text spans that merge.
namespace QUT.Gppg
{
    /// <summary>A location type whose spans can be merged into one covering span.</summary>
    public interface IMerge<T>
    {
        /// <summary>Returns the span from this span's start to the end of the last one.</summary>
        T Merge(T last);
    }
}
