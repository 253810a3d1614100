using System.Globalization;
using UnityEngine;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// The analytics tracker: each hit is posted to the analytics endpoint below
    /// CIGGameConstants.ServerUrl. Nobody waits for the answer; a hit the server misses is lost.
    /// </summary>
    public class GoogleAnalytics : Singleton<GoogleAnalytics>, ITracker
    {
        public void Track(TrackingEvent trackingEvent)
        {
            WWWForm form = new WWWForm();
            form.AddField("category", trackingEvent.Category);
            form.AddField("action", trackingEvent.Action);
            form.AddField("label", trackingEvent.Label);
            form.AddField("value", trackingEvent.Value.ToString(CultureInfo.InvariantCulture));
            new WWW(CIGGameConstants.ServerUrl + "/analytics", form);
        }
    }
}
