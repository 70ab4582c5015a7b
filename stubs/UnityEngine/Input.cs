// Stand-in for Unity's Input (the Unity engine is not here): fed by the typed `key` and `keyup`
// commands; the axes come from the held keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
        public static Vector3 mousePosition;
        /// <summary>
        /// touchCount is always 0 in this stub, unlike Unity, which gives the number of current
        /// touches.
        /// </summary>
        public static int touchCount { get { return 0; } }

        internal static void Reset() { held.Clear(); downFrame.Clear(); mousePosition = Vector3.zero; }
        internal static void EndFrame() { }

        static KeyCode Parse(string key)
        {
            KeyCode k;
            if (Enum.TryParse(key, true, out k)) return k;
            if (key.Length == 1 && char.IsDigit(key[0])) return KeyCode.Alpha0 + (key[0] - '0');
            switch (key.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
                case "esc": case "back": return KeyCode.Escape;
            }
            throw new ArgumentException("Unknown key: " + key);
        }

        /// <summary>The typed `key KEY`: held down from the next frame until `keyup KEY`.</summary>
        public static void Press(string key) { var k = Parse(key); held.Add(k); downFrame[k] = Time.frameCount + 1; }
        public static void Release(string key) { var k = Parse(key); held.Remove(k); }

        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { int f; return downFrame.TryGetValue(k, out f) && f == Time.frameCount; }

        static KeyCode Button(string name)
        {
            switch (name) { case "Jump": return KeyCode.Space; case "Fire1": return KeyCode.LeftControl; case "Cancel": return KeyCode.Escape; case "Submit": return KeyCode.Return; }
            throw new ArgumentException("Input Button " + name + " is not setup.");
        }
        public static bool GetButtonDown(string name) { return GetKeyDown(Button(name)); }

        public static float GetAxis(string name)
        {
            switch (name)
            {
                // Horizontal and Vertical jump straight to -1, 0 or 1 from the held keys, with no
                // smoothing, unlike Unity's default axes, which ease toward the target. Opposite
                // keys held together give 0.
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
                // The mouse axes are always 0 in this stub, unlike Unity, where they report the
                // frame's mouse movement and scroll.
                case "Mouse X": case "Mouse Y": case "Mouse ScrollWheel": return 0;
            }
            throw new ArgumentException("Input Axis " + name + " is not setup.");
        }
    }
}
