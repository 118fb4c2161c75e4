// Stand-in for TextMeshPro's TMP_Text (TMPro): the base of the TextMeshPro labels; keeps its text and font material.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string _text = string.Empty;

        [SerializeField]
        protected Material _sharedMaterial;

        private Material _fontMaterial;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        // The label's own material instance: made from the shared material the first time it is asked for, as TextMeshPro does.
        public virtual Material fontMaterial
        {
            get
            {
                if (_fontMaterial == null)
                {
                    _fontMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material(defaultMaterial);
                }

                return _fontMaterial;
            }
            set
            {
                _fontMaterial = value;
                SetMaterialDirty();
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }
}
