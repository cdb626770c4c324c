// Stand-in for the Unity engine's Input, KeyCode and Touch (UnityEngine): keys (mouse buttons among them) and touches set by the host for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        Keypad1 = 257, Keypad2, Keypad3, Keypad4,
        Keypad6 = 262, Keypad7, Keypad8, Keypad9,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        // The movement since the last frame.
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static Touch[] _touches = new Touch[0];

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key) || _down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        // The host moves no pointer and no axis (such as the scroll wheel), so they stay at rest.
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        // --- set by the host for the next frame; cleared after EngineLoop.Step ---

        // Pressed this frame (GetKeyDown and GetKey true).
        public static void SetKeyDown(KeyCode key)
        {
            _down.Add(key);
        }

        // Held this frame (GetKey true).
        public static void SetKey(KeyCode key)
        {
            _held.Add(key);
        }

        // Released this frame (GetKeyUp true).
        public static void SetKeyUp(KeyCode key)
        {
            _up.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            _touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        internal static void EndFrame()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _touches = new Touch[0];
        }
    }
}
