// Stand-in for Unity's Input (UnityEngine): keys and touches the host presses for a frame; none by default.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly List<Touch> _touches = new List<Touch>();
        private static int _frame = -1;

        // True in the frame the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            Expire();
            return _keysDown.Contains(key);
        }

        public static int touchCount
        {
            get
            {
                Expire();
                return _touches.Count;
            }
        }

        public static Touch GetTouch(int index)
        {
            Expire();
            return _touches[index];
        }

        // The host presses a key for the next frame (e.g. Escape for the back button).
        public static void PressKey(KeyCode key)
        {
            Expire();
            _keysDown.Add(key);
            // Pressed in frame 5, a key reads down through frame 6; Unity's GetKeyDown holds one
            // frame.
            _frame = Time.frameCount + 1;
        }

        // The host puts a finger at a screen position for the next frame.
        public static void PressTouch(Vector2 position)
        {
            Expire();
            Touch touch = new Touch();
            touch.position = position;
            _touches.Add(touch);
            _frame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            _keysDown.Clear();
            _touches.Clear();
            _frame = -1;
        }

        // What was pressed lasts one frame.
        private static void Expire()
        {
            if (_frame >= 0 && Time.frameCount > _frame)
            {
                Reset();
            }
        }
    }
}
