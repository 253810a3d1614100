using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Runs repeating wall-clock timers, checked each frame against Timing.UtcNow. A timer calls
    /// at most once a frame; after a long frame the missed calls are skipped, not made up.
    /// </summary>
    [PersistentManager]
    public class TimerManager : SingletonMonobehaviour<TimerManager>
    {
        private readonly List<Timer> _timers = new List<Timer>();

        /// <summary>
        /// Calls callback first at firstFireUtc, then every interval.
        /// </summary>
        public Timer CreateClockTimer(DateTime firstFireUtc, TimeSpan interval, Action callback)
        {
            var utc = firstFireUtc.Kind == DateTimeKind.Local ? firstFireUtc.ToUniversalTime() : firstFireUtc;
            var first = (utc - DateTime.UnixEpoch).TotalSeconds;
            return Add(new Timer(first, interval.TotalSeconds, callback));
        }

        /// <summary>
        /// Calls callback every interval, the first time one interval from now. kind names the
        /// clock (UTC or local); intervals are the same on both.
        /// </summary>
        public Timer CreateClockTimer(DateTimeKind kind, TimeSpan interval, Action callback)
        {
            return Add(new Timer(Timing.UtcNow + interval.TotalSeconds, interval.TotalSeconds, callback));
        }

        private Timer Add(Timer timer)
        {
            if (timer.Interval <= 0)
            {
                throw new ArgumentOutOfRangeException("interval", "A timer interval must be positive.");
            }
            _timers.Add(timer);
            return timer;
        }

        private void Update()
        {
            var now = Timing.UtcNow;
            foreach (var timer in _timers.ToArray())
            {
                if (timer.Cancelled || now < timer.NextFire)
                {
                    continue;
                }
                timer.NextFire += (Math.Floor((now - timer.NextFire) / timer.Interval) + 1) * timer.Interval;
                try
                {
                    timer.Callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _timers.RemoveAll(timer => timer.Cancelled);
        }
    }
}
