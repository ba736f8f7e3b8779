// Stand-in for UnityEngine.Input, Screen and KeyCode; the host feeds key presses and the pointer.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Mouse0 = 323,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return _Down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return _Up.Contains(key); }

        /// <summary>The key (or pointer button) goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) { _Down.Add(key); }

        /// <summary>The key (or pointer button) goes up in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { _Up.Add(key); }

        public static void MovePointer(float x, float y) { mousePosition = new Vector3(x, y, 0f); }

        internal static void EndFrame()
        {
            _Down.Clear();
            _Up.Clear();
        }
    }

    public static class Screen
    {
        public static int height { get { return 1920; } }
    }
}
