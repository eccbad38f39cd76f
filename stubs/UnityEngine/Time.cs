// Stand-in for Unity's UnityEngine.Time (engine core): the frame clock that EngineHost.RunFrame advances.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float realtimeSinceStartup => unscaledTime;

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // No cap here, unlike Unity's Time.maximumDeltaTime limit.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Clear()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
