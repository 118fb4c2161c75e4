// Stand-in for Unity UI's Graphic (UnityEngine.UI): keeps a UI element's colour, material and raycast state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        [SerializeField]
        protected Material _material;
        [SerializeField]
        private Color _color = Color.white;
        [SerializeField]
        private bool _raycastTarget = true;

        private float _crossFadeAlpha = 1f;

        public static Material defaultGraphicMaterial
        {
            get { return _defaultGraphicMaterial ?? (_defaultGraphicMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        // Unity never hands back a null material: without one of its own a graphic uses the default.
        public virtual Material material
        {
            get { return _material != null ? _material : defaultMaterial; }
            set
            {
                if (_material == value)
                {
                    return;
                }

                _material = value;
                SetMaterialDirty();
            }
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return _raycastTarget; }
            set { _raycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        // The fade ends at once: the alpha it was given is the alpha the element now shows with.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            _crossFadeAlpha = Mathf.Clamp01(alpha);
        }

        public float GetCrossFadeAlpha()
        {
            return _crossFadeAlpha;
        }

        // Rebuilding the material only matters for drawing, which the stand-in does not do.
        public virtual void SetMaterialDirty()
        {
        }
    }
}
