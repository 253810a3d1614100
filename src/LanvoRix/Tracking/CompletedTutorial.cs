namespace LanvoRix.Tracking
{
    /// <summary>
    /// The tutorial's end: skipped when the player quit it, completed otherwise.
    /// </summary>
    public class CompletedTutorial : TrackingEvent
    {
        public CompletedTutorial(bool skipped) : base("Tutorial", skipped ? "Skipped" : "Completed")
        {
        }
    }
}
