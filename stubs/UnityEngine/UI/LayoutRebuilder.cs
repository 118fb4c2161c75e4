// Stand-in for Unity UI's LayoutRebuilder (UnityEngine.UI): layout is not computed, so a forced rebuild has nothing to do.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here. Unity's version recomputes this layout at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
