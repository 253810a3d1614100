using System;

namespace IXBERO.Core
{
    /// <summary>
    /// A repeating call made by TimerManager on the Timing.UtcNow clock until Cancel.
    /// </summary>
    public class Timer
    {
        internal Timer(double firstFire, double interval, Action callback)
        {
            NextFire = firstFire;
            Interval = interval;
            Callback = callback;
        }

        internal double NextFire { get; set; }

        internal double Interval { get; }

        internal Action Callback { get; }

        internal bool Cancelled { get; private set; }

        /// <summary>
        /// No more calls are made, also when cancelled from inside its own callback.
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
        }
    }
}
