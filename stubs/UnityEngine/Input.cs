// Stand-in for Unity's UnityEngine.Input and KeyCode (engine core): keys that the host presses and releases.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedPending = new HashSet<KeyCode>(), releasedPending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();

        // Host side: the key goes down; GetKeyDown is true for the next frame, GetKey until Release.
        public static void Press(KeyCode key)
        {
            held.Add(key);
            pressedPending.Add(key);
        }

        // Host side: the key goes up; GetKeyUp is true for the next frame.
        public static void Release(KeyCode key)
        {
            held.Remove(key);
            releasedPending.Add(key);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        public static bool GetKeyUp(KeyCode key) => released.Contains(key);

        internal static void BeginFrame()
        {
            pressed.UnionWith(pressedPending);
            released.UnionWith(releasedPending);
            pressedPending.Clear();
            releasedPending.Clear();
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            pressedPending.Clear();
            releasedPending.Clear();
        }
    }
}
