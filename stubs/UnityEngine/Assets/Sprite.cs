// Stand-in for Unity's Sprite (UnityEngine): a named piece of art with its pixel rectangle; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        [SerializeField]
        private Rect _rect = new Rect(0f, 0f, 100f, 100f);

        internal Sprite()
        {
        }

        public Rect rect
        {
            get { return _rect; }
        }
    }
}
