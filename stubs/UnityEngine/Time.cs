// Stand-in for the Unity engine (assembly UnityEngine): the clock, advanced by the engine loop frame by frame.
namespace UnityEngine {
    public static class Time {
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds) {
            unscaledTime += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
