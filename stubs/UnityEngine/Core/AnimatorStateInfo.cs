// Stand-in for Unity's AnimatorStateInfo (UnityEngine): the state an animator is in; here every state has played to its end.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string _name;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name ?? string.Empty;
            _normalizedTime = normalizedTime;
        }

        // How far the state has played: 1 and more means it is over.
        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        // The state's name, or "Layer.State".
        public bool IsName(string name)
        {
            string own = _name ?? string.Empty;
            return name == own || name == "Base Layer." + own;
        }
    }
}
