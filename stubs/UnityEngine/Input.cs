// Stand-in of the Unity engine: Input. Nothing is pressed and nothing touches unless the host sets it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        B = 98, C = 99, D = 100, H = 104, I = 105, L = 108, M = 109, P = 112, R = 114, U = 117,
        UpArrow = 273, RightArrow = 275, LeftArrow = 276, Home = 278, F9 = 290, LeftControl = 306
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public sealed class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly bool[] s_Mouse = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];

        // The touches of this frame (the host sets them).
        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
            set { s_Touches = value ?? new Touch[0]; }
        }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static Vector3 mousePosition { get; set; }

        // The host marks a key pressed in this frame, or clears it.
        public static void SetKeyDown(KeyCode key, bool down) { if (down) s_KeysDown.Add(key); else s_KeysDown.Remove(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        // The host sets a mouse button's state in this frame: held, pressed this frame, released this frame.
        public static void SetMouseButton(int button, bool held, bool down, bool up) { s_Mouse[button] = held; s_MouseDown[button] = down; s_MouseUp[button] = up; }
        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
    }
}
