namespace LanvoRix.Tracking
{
    /// <summary>
    /// The first start of the game on this device.
    /// </summary>
    public class FirstRun : TrackingEvent
    {
        public FirstRun() : base("Game", "First run")
        {
        }
    }
}
