// Stand-in for Unity's Time (UnityEngine): frame time that follows the real clock (or a fixed frame time the host sets), scaled by timeScale.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static double _lastFrameRealtime;
        private static double _time;
        private static double _unscaledTime;
        private static float _timeScale = 1f;
        private static double _fixedFrameSeconds;
        private static double _fixedRealtime;

        // Unity's Time.maximumDeltaTime: a frame moves the game time on by no more than this (after a long frame, or the app's time in the background).
        private const double MaximumDeltaTime = 1.0 / 3.0;

        // Seconds of real time since the process started.
        public static float realtimeSinceStartup
        {
            get { return (float)realtimeSinceStartupAsDouble; }
        }

        internal static double realtimeSinceStartupAsDouble
        {
            get { return _fixedFrameSeconds > 0 ? _fixedRealtime : _clock.Elapsed.TotalSeconds; }
        }

        // Scaled game time at the start of this frame.
        public static float time
        {
            get { return (float)_time; }
        }

        internal static double timeAsDouble
        {
            get { return _time; }
        }

        public static float deltaTime { get; internal set; }

        public static float unscaledTime
        {
            get { return (float)_unscaledTime; }
        }

        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount { get; private set; }

        internal const float fixedDeltaTime = 0.02f;

        // 0: frames follow the real clock. Above 0: each frame lasts exactly this long and the real-time clock follows the
        // frames from 0, whatever the machine's speed (a batch run with a fixed frame time).
        internal static double fixedFrameSeconds
        {
            get { return _fixedFrameSeconds; }
            set
            {
                _fixedFrameSeconds = value > 0 ? value : 0;
                _fixedRealtime = 0;
            }
        }

        // Called by the loop at the start of each frame.
        internal static void BeginFrame()
        {
            if (_fixedFrameSeconds > 0 && frameCount > 0)
            {
                _fixedRealtime += _fixedFrameSeconds;
            }
            double now = realtimeSinceStartupAsDouble;
            double unscaled = frameCount == 0 ? 0.0 : now - _lastFrameRealtime;
            _lastFrameRealtime = now;
            frameCount++;
            unscaledDeltaTime = (float)unscaled;
            double scaled = Math.Min(unscaled, MaximumDeltaTime) * _timeScale;
            deltaTime = (float)scaled;
            _unscaledTime += unscaled;
            _time += scaled;
        }

        internal static void Reset()
        {
            frameCount = 0;
            _time = 0;
            _unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            _timeScale = 1f;
            fixedFrameSeconds = 0;
        }
    }
}
