// Stand-in for Unity's Touch (UnityEngine): one finger's state on the touch screen, as Input.GetTouch returns it.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Touch, this stub has only position.
    /// </summary>
    public struct Touch
    {
        private Vector2 _position;

        // The finger's position in screen pixels.
        public Vector2 position
        {
            get { return _position; }
            set { _position = value; }
        }
    }
}
