// Stand-in for Unity's AnimationClip (UnityEngine): a named animation and its length in seconds.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        [SerializeField]
        private float _length = 1f;

        /// <summary>
        /// Internal here, unlike Unity, whose AnimationClip has a public constructor.
        /// </summary>
        internal AnimationClip()
        {
        }

        public float length
        {
            get { return _length; }
        }
    }
}
