namespace LanvoRix.Tracking
{
    /// <summary>
    /// One analytics event: a category, an action, an optional label and a value.
    /// </summary>
    public abstract class TrackingEvent
    {
        protected TrackingEvent(string category, string action, string label = null, long value = 0)
        {
            Category = category;
            Action = action;
            Label = label;
            Value = value;
        }

        public string Category { get; private set; }
        public string Action { get; private set; }
        public string Label { get; private set; }
        public long Value { get; private set; }
    }
}
