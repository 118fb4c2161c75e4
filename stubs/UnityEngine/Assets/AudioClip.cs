// Stand-in for Unity's AudioClip (UnityEngine): a named sound and its length in seconds; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        private float _length = 1f;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return _length; }
        }
    }
}
