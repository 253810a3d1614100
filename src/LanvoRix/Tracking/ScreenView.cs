namespace LanvoRix.Tracking
{
    /// <summary>
    /// A screen shown to the player; the action is the screen's name.
    /// </summary>
    public class ScreenView : TrackingEvent
    {
        public ScreenView(string screen) : base("Screen", screen)
        {
        }
    }
}
