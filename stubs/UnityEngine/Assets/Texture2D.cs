// Stand-in for Unity's Texture2D (UnityEngine): an image whose pixels are kept in memory.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        [SerializeField]
        private TextureFormat _format = TextureFormat.RGBA32;
        private Color[] _pixels;

        internal Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _format = textureFormat;
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        // Clear (0,0,0,0) pixels until some are set.
        public Color[] GetPixels()
        {
            int count = width * height;
            Color[] result = new Color[count];
            if (_pixels != null)
            {
                Array.Copy(_pixels, result, Math.Min(count, _pixels.Length));
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != width * height)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            _pixels = (Color[])colors.Clone();
        }

        // Uploading to the graphics card does not happen here.
        public void Apply()
        {
        }
    }
}
