using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// The analytics tracker: each hit is kept in Hits and posted to the analytics endpoint below
    /// CIGGameConstants.ServerUrl. Nobody waits for the answer; a hit the server misses is lost.
    /// </summary>
    public class GoogleAnalytics : Singleton<GoogleAnalytics>, ITracker
    {
        public readonly List<TrackingEvent> Hits = new List<TrackingEvent>();

        public void Track(TrackingEvent trackingEvent)
        {
            Hits.Add(trackingEvent);
            WWWForm form = new WWWForm();
            form.AddField("category", trackingEvent.Category);
            form.AddField("action", trackingEvent.Action);
            form.AddField("label", trackingEvent.Label);
            form.AddField("value", trackingEvent.Value.ToString(CultureInfo.InvariantCulture));
            new WWW(CIGGameConstants.ServerUrl + "/analytics", form);
        }
    }
}
