// Stand-in for the Unity engine's legacy Input class: keyboard and mouse as fed by the host between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Mouse buttons are kept as KeyCode.Mouse0 + button, as Unity's GetKey(KeyCode.Mouse0) sees them too.
        static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>(), Releasing = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetMouseButton(int button) => Held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => Down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => Up.Contains(KeyCode.Mouse0 + button);

        /// <summary>Host only: moves the mouse (pixels, origin bottom left).</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>Host only: holds a mouse button down until ReleaseMouse; GetMouseButtonDown is true during the next frame.</summary>
        public static void PressMouse(int button) { if (Held.Add(KeyCode.Mouse0 + button)) Down.Add(KeyCode.Mouse0 + button); }

        /// <summary>Host only: lets a mouse button go; GetMouseButtonUp is true during the next frame.</summary>
        public static void ReleaseMouse(int button) { if (Held.Remove(KeyCode.Mouse0 + button)) Up.Add(KeyCode.Mouse0 + button); }

        /// <summary>Host only: a key stroke. Down and held during the next frame, released (Up) during the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            Held.Add(key);
            Down.Add(key);
            Releasing.Add(key);
        }

        /// <summary>Host only, called by the engine after each frame: clears the one-frame flags and releases pressed keys.</summary>
        public static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            foreach (KeyCode key in Releasing)
                if (Held.Remove(key)) Up.Add(key);
            Releasing.Clear();
        }

        /// <summary>Host only: forgets all input state.</summary>
        public static void ResetAll()
        {
            Held.Clear(); Down.Clear(); Up.Clear(); Releasing.Clear();
            mousePosition = default;
        }
    }
}
