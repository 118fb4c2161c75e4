// Stand-in for Unity's Texture (UnityEngine): an image's size.
namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField]
        private int _width = 1;
        [SerializeField]
        private int _height = 1;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return _width; }
            set { _width = value; }
        }

        public virtual int height
        {
            get { return _height; }
            set { _height = value; }
        }
    }
}
