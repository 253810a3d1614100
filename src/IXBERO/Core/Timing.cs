using System;
using System.Globalization;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// The game's clocks, read through static members. time is game time: it starts at UtcNow plus
    /// what time warps have put it ahead, and moves by scale × the engine's game time (Time.time,
    /// so Time.timeScale counts too). UtcNow is wall-clock seconds since 1970: the real UTC when
    /// first read, plus the engine's unscaled time since, so it moves with the engine's
    /// (simulated) clock. Both are kept in PlayerPrefs when the app pauses or quits, so timers saved
    /// in time last across a restart.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        private const string AheadKey = "TimingAhead";
        private const string NowKey = "TimingNow";

        private static Timing _instance;
        private static double _scale = 1;
        private static double _time = double.NaN;
        private static double _engineTime;
        private static double _ahead;
        private static double _utcBase = double.NaN;
        private static float _lastRealtime;

        /// <summary>
        /// How much game time the time warp holds at full speed, relative to its length in
        /// Timing.time: CityIsland.TimeSpeedUp waits seconds / scale × maximumTimeScale, so at 1 a
        /// warp of N seconds moves time by N seconds while held.
        /// </summary>
        public double maximumTimeScale = 1;

        /// <summary>
        /// The scene's Timing, or one created (and kept across scenes) when there is none.
        /// </summary>
        public static Timing Instance
        {
            get
            {
                if (_instance == null)
                {
                    var timing = new GameObject("Timing").AddComponent<Timing>();
                    DontDestroyOnLoad(timing.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// How fast time runs against the engine's game time; 1 normally, raised by the time warp.
        /// </summary>
        public static double scale
        {
            get { return _scale; }
            set
            {
                Advance();
                _scale = value;
            }
        }

        public static double time
        {
            get
            {
                Advance();
                return _time;
            }
        }

        public static double UtcNow
        {
            get
            {
                var realtime = Time.realtimeSinceStartup;
                if (double.IsNaN(_utcBase) || realtime < _lastRealtime)
                {
                    // First read, or a restarted engine clock: carry on from now, never backwards
                    // (not behind the last launch either).
                    var real = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
                    var last = double.IsNaN(_utcBase) ? Kept(NowKey) : _utcBase + _lastRealtime;
                    _utcBase = Math.Max(real, last) - realtime;
                }
                _lastRealtime = realtime;
                return _utcBase + realtime;
            }
        }

        /// <summary>
        /// Adds the engine's game time since the last read, at the current scale.
        /// </summary>
        private static void Advance()
        {
            double engineTime = Time.time;
            if (double.IsNaN(_time))
            {
                _ahead = Kept(AheadKey);
                _time = UtcNow + _ahead;
            }
            else if (engineTime > _engineTime)
            {
                _time += (engineTime - _engineTime) * _scale;
                _ahead += (engineTime - _engineTime) * (_scale - 1);
            }
            _engineTime = engineTime;
        }

        private static void Keep(string key, double value)
        {
            PlayerPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        private static double Kept(string key)
        {
            return double.Parse(PlayerPrefs.GetString(key, "0"), CultureInfo.InvariantCulture);
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                OnApplicationQuit();
            }
        }

        private void OnApplicationQuit()
        {
            Advance();
            Keep(AheadKey, _ahead);
            Keep(NowKey, UtcNow);
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
