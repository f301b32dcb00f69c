// Stand-in for Unity's UnityEngine.Input (UnityEngine.InputLegacyModule): pointer, touch count and keys as the host sets them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>();
        static readonly HashSet<string> keysDown = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        public static int touchCount { get; set; }

        public static bool GetMouseButton(int button)
        {
            return buttons.Contains(button);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (down)
            {
                buttons.Add(button);
            }
            else
            {
                buttons.Remove(button);
            }
        }

        public static bool GetKeyDown(string name)
        {
            return keysDown.Contains(name);
        }

        // The key reads as pressed until the end of the next frame.
        public static void SetKeyDown(string name)
        {
            keysDown.Add(name);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        internal static void Reset()
        {
            buttons.Clear();
            keysDown.Clear();
            mousePosition = Vector3.zero;
            touchCount = 0;
        }
    }
}
