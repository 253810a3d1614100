namespace LanvoRix.Tracking
{
    /// <summary>
    /// The tutorial's end: completed, or skipped when completed is false.
    /// </summary>
    public class CompletedTutorial : TrackingEvent
    {
        public CompletedTutorial(bool completed) : base("Tutorial", completed ? "Completed" : "Skipped")
        {
        }
    }
}
