// Stand-in for the Unity engine's Time class: a fixed-step clock (1/60 s a frame) that never reads the wall clock.
using System;

namespace UnityEngine
{
    public static class Time
    {
        const double Frame = 1.0 / 60.0;
        static double _time, _unscaledTime, _levelTime;
        static float _timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float timeSinceLevelLoad => (float)_levelTime;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => _timeScale; set => _timeScale = Math.Clamp(value, 0f, 100f); }

        /// <summary>Host only: advances the clock by one frame (1/60 s, scaled by timeScale) and counts it.</summary>
        public static void Step()
        {
            frameCount++;
            unscaledDeltaTime = (float)Frame;
            deltaTime = (float)(Frame * _timeScale);
            _unscaledTime += Frame;
            _time += Frame * _timeScale;
            _levelTime += Frame * _timeScale;
        }

        /// <summary>Host only: back to program start (all clocks and counters zero, timeScale 1).</summary>
        public static void ResetClock()
        {
            _time = _unscaledTime = _levelTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        /// <summary>Host only: called when a scene loads; timeSinceLevelLoad starts again from zero.</summary>
        public static void ResetLevelTime() => _levelTime = 0;
    }
}
