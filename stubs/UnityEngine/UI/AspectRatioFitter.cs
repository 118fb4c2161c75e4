// Stand-in for Unity UI's AspectRatioFitter (UnityEngine.UI): keeps its mode and ratio; sizes nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's setter also marks the layout dirty when the value changes; this one only stores it.
    /// </summary>
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        [SerializeField]
        private AspectMode _aspectMode = AspectMode.None;
        [SerializeField]
        private float _aspectRatio = 1f;

        public AspectMode aspectMode
        {
            get { return _aspectMode; }
            set { _aspectMode = value; }
        }

        public float aspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }
    }
}
