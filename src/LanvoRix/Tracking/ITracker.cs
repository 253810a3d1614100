namespace LanvoRix.Tracking
{
    /// <summary>
    /// An analytics backend that Trackers hands every event to.
    /// </summary>
    public interface ITracker
    {
        void Track(TrackingEvent trackingEvent);
    }
}
