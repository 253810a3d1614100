using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// The analytics tracker. Its backend is not rebuilt yet, so each hit is only kept in Hits.
    /// </summary>
    public class GoogleAnalytics : Singleton<GoogleAnalytics>, ITracker
    {
        public readonly List<TrackingEvent> Hits = new List<TrackingEvent>();

        public void Track(TrackingEvent trackingEvent)
        {
            Hits.Add(trackingEvent);
        }
    }
}
