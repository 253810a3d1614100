namespace LanvoRix.Tracking
{
    /// <summary>
    /// A click on a named button within a category.
    /// </summary>
    public class TimedClick : TrackingEvent
    {
        public TimedClick(string category, string label) : base(category, "Click", label)
        {
        }
    }
}
