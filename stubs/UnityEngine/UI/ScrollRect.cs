// Stand-in for Unity UI's ScrollRect (UnityEngine.UI): keeps its content, viewport and scroll position; a new position runs onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private RectTransform _viewport;
        [SerializeField]
        private ScrollRectEvent _onValueChanged;

        // 0 is the left or bottom end, 1 the right or top end. With no layout the position is what was last set.
        private Vector2 _normalizedPosition = new Vector2(0f, 1f);

        // A scroll view always has its viewport and content in a scene; one that was not given them gets the
        // default pair Unity's "Scroll View" comes with (Viewport, and Content inside it).
        public RectTransform content
        {
            get
            {
                if (_content == null)
                {
                    _content = CreatePart("Content", viewport);
                }
                return _content;
            }
            set { _content = value; }
        }

        public RectTransform viewport
        {
            get
            {
                if (_viewport == null)
                {
                    _viewport = CreatePart("Viewport", transform);
                }
                return _viewport;
            }
            set { _viewport = value; }
        }

        private static RectTransform CreatePart(string name, Transform parent)
        {
            GameObject part = new GameObject(name, typeof(RectTransform));
            part.transform.SetParent(parent, false);
            return (RectTransform)part.transform;
        }

        public ScrollRectEvent onValueChanged
        {
            get { return _onValueChanged ?? (_onValueChanged = new ScrollRectEvent()); }
            set { _onValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return _normalizedPosition; }
            set
            {
                if (_normalizedPosition == value)
                {
                    return;
                }

                _normalizedPosition = value;
                onValueChanged.Invoke(_normalizedPosition);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
        }
    }
}
