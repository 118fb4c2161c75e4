// Stand-in for Unity's Screen (UnityEngine): a portrait phone screen's size and density; settable, nothing is shown.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Unity's width, height and dpi are read-only.
        /// </summary>
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;

        public static float dpi { get; set; } = 420f;
    }
}
