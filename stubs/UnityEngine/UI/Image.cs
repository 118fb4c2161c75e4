// Stand-in for Unity UI's Image (UnityEngine.UI): shows a sprite; keeps sprite, fill amount and aspect settings.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite _sprite;
        [SerializeField]
        private bool _preserveAspect;
        [SerializeField]
        private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public bool preserveAspect
        {
            get { return _preserveAspect; }
            set { _preserveAspect = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        // Sizes the element to its sprite's pixel size, as Unity does.
        public void SetNativeSize()
        {
            if (_sprite == null || rectTransform == null)
            {
                return;
            }

            Rect spriteRect = _sprite.rect;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(spriteRect.width, spriteRect.height);
        }
    }
}
