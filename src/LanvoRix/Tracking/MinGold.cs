namespace LanvoRix.Tracking
{
    /// <summary>
    /// Gold spent on something: what it bought, how much gold, and a detail such as the building.
    /// </summary>
    public class MinGold : TrackingEvent
    {
        public MinGold(string what, int gold, string detail) : base("Gold spent", what, detail, gold)
        {
        }
    }
}
