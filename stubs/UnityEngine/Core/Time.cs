// Stand-in for the engine's UnityEngine.Time: the clock advances with EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        static float s_DeltaTime;

        public static float time { get; private set; }
        // Read inside FixedUpdate, it is the fixed step, as the engine gives it.
        public static float deltaTime { get { return inFixedTimeStep ? fixedDeltaTime : s_DeltaTime; } private set { s_DeltaTime = value; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which smooths the frame time over recent frames, this stub returns the
        /// current deltaTime unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        /// <summary>
        /// Unity reads a real clock here; this stub returns unscaledTime, which moves only when
        /// Advance is called.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledTime { get { return fixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Stored but ignored: Unity makes each frame advance time by 1/captureFramerate when it is
        /// above zero, while Advance here always uses the delta it is given.
        /// </summary>
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep { get; internal set; }

        static float s_LevelLoadTime;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            deltaTime = System.Math.Min(realDelta, maximumDeltaTime) * s_TimeScale;
            time += deltaTime;
        }

        internal static void MarkLevelLoaded() { s_LevelLoadTime = time; }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = s_LevelLoadTime = 0f;
            s_TimeScale = 1f;
        }
    }
}
