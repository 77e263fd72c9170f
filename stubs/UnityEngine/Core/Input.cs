// Stand-in for UnityEngine.Input: keys, mouse buttons and mouse position, as set by the host (EngineHost)
// before each frame. "Down"/"Up" are true for the one frame in which the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] buttonsLastFrame = new bool[3];
        static readonly bool[] buttonsDown = new bool[3];
        static readonly bool[] buttonsUp = new bool[3];
        static Vector3 _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        internal static void Reset()
        {
            held.Clear(); heldLastFrame.Clear(); releaseAfterFrame.Clear(); down.Clear();
            for (int i = 0; i < 3; i++)
                buttons[i] = buttonsLastFrame[i] = buttonsDown[i] = buttonsUp[i] = false;
            _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); // the pointer starts at the centre of the screen
        }

        // ---- host side

        internal static void SetKey(KeyCode key, bool pressed, bool oneFrame)
        {
            if (pressed) held.Add(key); else held.Remove(key);
            if (pressed && oneFrame) releaseAfterFrame.Add(key);
        }

        internal static void SetButton(int button, bool pressed) { buttons[button] = pressed; }

        internal static void SetMousePosition(Vector3 position) { _mousePosition = position; }

        internal static void BeginFrame()
        {
            down.Clear();
            foreach (KeyCode k in held) if (!heldLastFrame.Contains(k)) down.Add(k);
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
            for (int i = 0; i < 3; i++)
            {
                buttonsDown[i] = buttons[i] && !buttonsLastFrame[i];
                buttonsUp[i] = !buttons[i] && buttonsLastFrame[i];
                buttonsLastFrame[i] = buttons[i];
            }
        }

        internal static void EndFrame()
        {
            foreach (KeyCode k in releaseAfterFrame) held.Remove(k);
            releaseAfterFrame.Clear();
        }

        // ---- script side

        public static Vector3 mousePosition { get { return _mousePosition; } }

        // The mouse buttons are keys Mouse0..Mouse2 too.
        public static bool GetKey(KeyCode key) { return heldLastFrame.Contains(key) || GetMouseButton(key - KeyCode.Mouse0); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key) || GetMouseButtonDown(key - KeyCode.Mouse0); }

        public static bool anyKey
        {
            get { return heldLastFrame.Count > 0 || buttonsLastFrame[0] || buttonsLastFrame[1] || buttonsLastFrame[2]; }
        }

        public static bool anyKeyDown
        {
            get { return down.Count > 0 || buttonsDown[0] || buttonsDown[1] || buttonsDown[2]; }
        }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && buttonsLastFrame[button]; }

        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && buttonsDown[button]; }

        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && buttonsUp[button]; }

        /// <summary>Always 0: no command of the host moves an axis (e.g. the scroll wheel).</summary>
        public static float GetAxis(string axisName)
        {
            // Unity throws an ArgumentException for an axis name not set up in its Input Manager;
            // this stub ignores the name and returns 0 for any string.
            return 0f;
        }
    }
}
