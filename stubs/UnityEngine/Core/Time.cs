// Stand-in for UnityEngine.Time: every frame is a fixed step of 1/60 s, scaled by timeScale, so runs are reproducible.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        internal static double timeD;
        static double unscaledTimeD;
        static float _timeScale = 1f;
        static float frameDelta = Step;
        static int _frameCount;

        internal static void Reset()
        {
            timeD = 0;
            unscaledTimeD = 0;
            _timeScale = 1f;
            frameDelta = Step;
            _frameCount = 0;
        }

        internal static void BeginFrame()
        {
            frameDelta = Step * _timeScale;
        }

        internal static void EndFrame()
        {
            timeD += Step * _timeScale;
            unscaledTimeD += Step;
            _frameCount++;
        }

        public static float deltaTime { get { return frameDelta; } }

        public static float unscaledDeltaTime { get { return Step; } }

        public static float time { get { return (float)timeD; } }

        /// <summary>
        /// In this stub the value grows by a fixed 1/60 s only at the end of each frame and stays
        /// the same within a frame. In Unity it is real wall-clock time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }

        public static int frameCount { get { return _frameCount; } }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }
    }
}
