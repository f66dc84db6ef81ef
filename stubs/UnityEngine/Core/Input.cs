// Stand-in for UnityEngine.Input and KeyCode (Unity engine API): written from the game's calls.
// Input is a device: nothing is pressed unless the player host or a test presses it through the
// stand-in-only methods below; "Down"/"Up" states last for the frame that follows the press.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, LeftShift = 304,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_pendingDown = new HashSet<KeyCode>(), s_pendingUp = new HashSet<KeyCode>();

        static Input()
        {
            Engine.BeforeFrame += () =>
            {
                s_down.Clear(); s_up.Clear();
                foreach (KeyCode k in s_pendingDown) { s_down.Add(k); s_held.Add(k); }
                foreach (KeyCode k in s_pendingUp) { s_up.Add(k); s_held.Remove(k); }
                s_pendingDown.Clear(); s_pendingUp.Clear();
            };
            Engine.ResetHooks += () => { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_pendingDown.Clear(); s_pendingUp.Clear(); mousePosition = Vector3.zero; };
        }

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return s_held.Contains(KeyCode.Mouse0) || s_down.Contains(KeyCode.Mouse0) ? 1 : 0; } }
        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_up.Contains(KeyCode.Mouse0 + button); }

        // ---- stand-in-only: the device ----
        /// <summary>Presses a key: down in the next frame, held until released.</summary>
        public static void PressKey(KeyCode key) { s_pendingDown.Add(key); }
        public static void ReleaseKey(KeyCode key) { s_pendingUp.Add(key); }
        /// <summary>Presses and releases a key over the next two frames' worth of state (a tap).</summary>
        public static void TapKey(KeyCode key) { s_pendingDown.Add(key); Engine.AfterFrameOnce(() => s_pendingUp.Add(key)); }
        /// <summary>Moves the pointer (screen pixels, origin bottom left).</summary>
        public static void MovePointer(Vector2 screen) { mousePosition = new Vector3(screen.x, screen.y, 0f); }
        public static void PointerDown(Vector2 screen, int button = 0) { MovePointer(screen); s_pendingDown.Add(KeyCode.Mouse0 + button); }
        public static void PointerUp(Vector2 screen, int button = 0) { MovePointer(screen); s_pendingUp.Add(KeyCode.Mouse0 + button); }
    }
}
