// Stand-in for UnityEngine.Input (Unity engine): the pointer and keys as the host sets them for the coming frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input as the host sets it with <see cref="SetFrameState"/>. Only the left mouse button
    /// (0, also a finger) is known. Whether it is held lasts until the next call; a press, a
    /// release and a key going down are seen by every script during the next frame only.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        private static bool s_held;
        private static bool s_pressed;
        private static bool s_released;

        static Input()
        {
            Engine.FrameEnded += () =>
            {
                KeysDown.Clear();
                s_pressed = false;
                s_released = false;
            };
        }

        /// <summary>The pointer in screen pixels, (0,0) at the bottom left.</summary>
        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_pressed;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_released;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        /// <summary>
        /// Not Unity's: the host sets where the pointer is, whether the button (finger) is down,
        /// and which keys go down (KeyCode.Escape is the back key), for the next frame. Two calls
        /// before one frame, down then up, make a tap within that frame.
        /// </summary>
        public static void SetFrameState(Vector3 mousePosition, bool mouseButton, params KeyCode[] keysDown)
        {
            Input.mousePosition = mousePosition;
            s_pressed |= mouseButton && !s_held;
            s_released |= !mouseButton && s_held;
            s_held = mouseButton;
            KeysDown.UnionWith(keysDown);
        }
    }
}
