// Stand-in for Unity's RectTransform (UnityEngine): a UI element's rectangle (anchors, pivot, size); no layout is computed.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        /// <summary>
        /// Setting only stores the value; unlike Unity, a size change sends no
        /// OnRectTransformDimensionsChange message to the object's components.
        /// </summary>
        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // The pivot's position from the anchor point in the parent's rectangle.
        public Vector2 anchoredPosition
        {
            // The value is not stored: each read subtracts from localPosition the anchor reference
            // point, taken from the parent's current rect. Unity instead keeps anchoredPosition
            // and moves the element when the parent's rectangle changes.
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
            }
        }

        // The rectangle in local space, around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                _sizeDelta.x = size - parentSize.x * (_anchorMax.x - _anchorMin.x);
            }
            else
            {
                _sizeDelta.y = size - parentSize.y * (_anchorMax.y - _anchorMin.y);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            Matrix4x4 toWorld = localToWorldMatrix;
            fourCornersArray[0] = toWorld.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = toWorld.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = toWorld.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = toWorld.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        private Vector2 Size()
        {
            Vector2 parentSize = ParentSize();
            return new Vector2(_sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x), _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y));
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = _parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.Size();
        }

        private Vector2 AnchorReference()
        {
            RectTransform parentRect = _parent as RectTransform;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect p = parentRect.rect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(p.xMin + p.width * ax, p.yMin + p.height * ay);
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform rectOther = other as RectTransform;
            if (rectOther != null)
            {
                _anchorMin = rectOther._anchorMin;
                _anchorMax = rectOther._anchorMax;
                _pivot = rectOther._pivot;
                _sizeDelta = rectOther._sizeDelta;
            }
        }
    }
}
