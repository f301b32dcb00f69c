// Stand-in for Unity's UnityEngine.Input (UnityEngine.InputLegacyModule): pointer and touch count as the host sets them; no keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>();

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

        /// <summary>
        /// Always false here; Unity returns true in the frame the named key goes down.
        /// </summary>
        public static bool GetKeyDown(string name)
        {
            return false;
        }

        internal static void Reset()
        {
            buttons.Clear();
            mousePosition = Vector3.zero;
            touchCount = 0;
        }
    }
}
