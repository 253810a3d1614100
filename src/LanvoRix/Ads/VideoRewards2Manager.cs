/*
 * Rate-limits video rewards with two rules: at most a maximum count within a time window, and a
 * minimum gap between videos. The window start, last-watch time and count are persisted as UTC
 * ticks under "VideoRewards2". The limits are held only in memory, so Initialise must run each
 * session first. Until then, CanGetVideoRewardAtTime returns false and OnVideoWatched logs and
 * records nothing. A window opens at the first video after the previous window has ended, not on
 * fixed boundaries.
 */
using System;
using IXBERO.Core;
using IXBERO.Storage;

namespace LanvoRix.Ads
{
    public sealed class VideoRewards2Manager : StatefulSingleton<VideoRewards2Manager>
    {
        public const string StorageKey = "VideoRewards2";
        public const string CurrentTimespanStartTimeKey = "CurrentTimespanStartTime";
        public const string LastVideoWatchedTimeKey = "LastVideoWatchedTime";
        public const string VideosWatchedThisTimespanKey = "VideosWatchedThisTimespan";

        public VideoRewards2Manager() {}

        /// <summary>
        /// Sets the window length, the per-window maximum and the minimum gap, then marks the
        /// manager usable.
        /// </summary>
        public void Initialise(TimeSpan rewardtimespan, int maxrewardspertimespan, TimeSpan interrewardtimeout)
        {
            VideoRewardsTimespan = rewardtimespan;
            VideoRewardsMaxPerTimespan = maxrewardspertimespan;
            InterVideoTimeout = interrewardtimeout;
            Initialised = true;
        }

        public bool Initialised { get; private set; }

        public TimeSpan VideoRewardsTimespan { get; set; }
        public int VideoRewardsMaxPerTimespan { get; set; }
        public TimeSpan InterVideoTimeout { get; set; }

        /// <summary>
        /// Defaults to 0 ticks. The window then ends at DateTime.MinValue plus the timespan, so the
        /// first ever check counts as a new window.
        /// </summary>
        public long CurrentTimespanStartTime {
            get {
                return (long)GetValue(CurrentTimespanStartTimeKey, 0L);
            }
            private set {
                SetValue(CurrentTimespanStartTimeKey, value);
            }
        }

        public long CurrentTimespanEndTime {
            get {
                return (new DateTime(CurrentTimespanStartTime, DateTimeKind.Utc) + VideoRewardsTimespan).Ticks;
            }
        }

        public long LastVideoWatchedTime {
            get {
                return (long)GetValue(LastVideoWatchedTimeKey, 0L);
            }
            private set {
                SetValue(LastVideoWatchedTimeKey, value);
            }
        }

        public int VideosRewardsThisTimespan {
            get {
                return (int)GetValue(VideosWatchedThisTimespanKey, 0);
            }
            private set {
                SetValue(VideosWatchedThisTimespanKey, value);
            }
        }

        public bool CanGetVideoRewardNow()
        {
            return CanGetVideoRewardAtTime(DateTime.UtcNow);    
        }

        /// <summary>
        /// Example: with a maximum of 3 per 24 hours and a 5-minute gap, three rewards inside the
        /// current window give false until that window ends. With two rewards, a video 2 minutes
        /// ago gives false until 5 minutes have passed.
        /// </summary>
        public bool CanGetVideoRewardAtTime (DateTime time)
        {
            // check we're initialised
            if (!Initialised)
                return false;

            // check if we're in a new time span or we haven't hit the max
            if (time.Ticks > CurrentTimespanEndTime ||
                VideosRewardsThisTimespan < VideoRewardsMaxPerTimespan)
            {
                // check that we've waited the timeout since the last video
                var dateTime = new DateTime(LastVideoWatchedTime, DateTimeKind.Utc);
                var waitedEndTime = dateTime + InterVideoTimeout;
                // A time exactly at the end of the gap is allowed.
                if (waitedEndTime <= time)
                {
                    // all good
                    return true;
                }
            }

            return false;
        }

        public void OnVideoWatched()
        {
            if (!Initialised)
            {
                UnityEngine.Debug.LogError("VideoRewards2Manager has not been initialised");
                return;
            }

            // this is the time of start watching basically
            var utcTime = DateTime.UtcNow;

            // sanity check (shouldn't be possible unless clock is rubbish)
            if (LastVideoWatchedTime > utcTime.Ticks)
            {
                UnityEngine.Debug.LogError("LastVideoWatchedTime is in the future");
                return;
            }

            // set the date that we last watched a video
            LastVideoWatchedTime = utcTime.Ticks;

            // if we're in a new timespan, start it now and reset the rewards counter
            if (utcTime.Ticks > CurrentTimespanEndTime)
            {
                CurrentTimespanStartTime = utcTime.Ticks;
                VideosRewardsThisTimespan = 0;
            }

            // add to the number of rewards we've received this timespan
            ++VideosRewardsThisTimespan;

            // sanity check
            if (VideosRewardsThisTimespan > VideoRewardsMaxPerTimespan)
            {
                UnityEngine.Debug.LogError("Watched " + VideosRewardsThisTimespan + " / " + VideoRewardsMaxPerTimespan + " videos now");
            }
            else
            {
                UnityEngine.Debug.Log("Watched " + VideosRewardsThisTimespan + " / " + VideoRewardsMaxPerTimespan + " videos now");
            }
        }

        protected override void OnNewGameState() { }
        protected override string GetStorageKey() { return StorageKey; }
        protected override IXBERO.Storage.StorageLifecycle GetLifecycle() { return IXBERO.Storage.StorageLifecycle.Forever; }
    }
}
