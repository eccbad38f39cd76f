// Stand-in for Unity's UnityEngine.Application (engine core): Quit is recorded for the host, not obeyed.
namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // Host side: set once the game asks to quit; the host decides whether to stop.
        public static bool isQuitRequested { get; private set; }

        public static void Quit()
        {
            isQuitRequested = true;
        }

        internal static void Clear()
        {
            isQuitRequested = false;
        }
    }
}
