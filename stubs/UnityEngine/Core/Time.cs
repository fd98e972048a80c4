// Stand-in for Unity's Time (UnityEngine): advanced only by the host's frames, never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static double fixedTimeD;
        internal static bool inFixedStep;
        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static float _timeScale = 1f;
        private static float _fixedDeltaTime = 0.02f;
        private static int _frameCount;

        public static float deltaTime
        {
            get { return inFixedStep ? _fixedDeltaTime : _deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return _unscaledDeltaTime; }
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeD : timeD); }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeD; }
        }

        public static int frameCount
        {
            get { return _frameCount; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = value; }
        }

        internal static void BeginFrame(float dt)
        {
            _frameCount++;
            _unscaledDeltaTime = dt;
            // No cap applies here: whatever frame length the host passes goes into deltaTime and
            // time unchanged. Unity limits deltaTime by maximumDeltaTime.
            _deltaTime = dt * _timeScale;
            unscaledTimeD += dt;
            timeD += _deltaTime;
        }

        internal static void Reset()
        {
            timeD = 0.0;
            unscaledTimeD = 0.0;
            fixedTimeD = 0.0;
            inFixedStep = false;
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
            _frameCount = 0;
        }
    }
}
