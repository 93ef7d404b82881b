// Stand-in for UnityEngine.Input and KeyCode (Unity engine): key and mouse state that the host or a test feeds
// through Press/Release/MoveMouse; the Down and Up flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKey => _held.Count > 0;
        public static bool anyKeyDown => _down.Count > 0;

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        public static bool GetMouseButton(int button) => _held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => _down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => _up.Contains(KeyCode.Mouse0 + button);

        /// <summary>Stand-in only: presses a key (or KeyCode.Mouse0 + button) from the next frame on.</summary>
        public static void Press(KeyCode key) { if (_held.Add(key)) _down.Add(key); }
        /// <summary>Stand-in only: releases a key.</summary>
        public static void Release(KeyCode key) { if (_held.Remove(key)) _up.Add(key); }
        /// <summary>Stand-in only: moves the pointer, in screen pixels.</summary>
        public static void MoveMouse(Vector3 screenPosition) => mousePosition = screenPosition;

        internal static void EndFrame() { _down.Clear(); _up.Clear(); }
        internal static void Reset() { _held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }
}
