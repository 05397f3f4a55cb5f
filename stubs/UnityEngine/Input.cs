// Stand-in of the Unity engine: Input. A key is down for the frame that the host presses it in
// (EngineHost.PressKey); the mouse button goes down only for a touch the host gives (EngineHost.Touch).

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
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public sealed class Input
    {
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static Vector3 mousePosition { get; }

        internal static readonly System.Collections.Generic.HashSet<KeyCode> Pressed = new System.Collections.Generic.HashSet<KeyCode>(), Down = new System.Collections.Generic.HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
        public static bool GetMouseButton(int button) { return false; }
        // A touch goes down in the frame after EngineHost.Touch and comes up in the next one.
        internal static int s_TouchFrame = -2;
        public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == s_TouchFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == s_TouchFrame + 1; }
    }
}
