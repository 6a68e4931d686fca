// Stand-in for the Unity engine: UnityEngine.Time, advanced by EngineLoop.Step.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float scale = 1f;

        /// <summary>
        /// Unlike Unity, which returns fixedTime when this is read inside FixedUpdate, this stays
        /// the frame-advanced time even while inFixedStep is set.
        /// </summary>
        public static float time { get; private set; }
        static float frameDelta;
        internal static bool inFixedStep;

        // Inside FixedUpdate deltaTime is the fixed step, as in Unity.
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        internal static float levelLoadTime;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float frame)
        {
            frameCount++;
            frameDelta = frame * scale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            time = frameDelta = levelLoadTime = 0f;
            fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
