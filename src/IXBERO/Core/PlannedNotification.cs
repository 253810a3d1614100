namespace IXBERO.Core
{
    /// <summary>
    /// A local reminder that fires Seconds from now.
    /// </summary>
    public class PlannedNotification
    {
        public PlannedNotification(int seconds, string description, bool sound)
        {
            Seconds = seconds;
            Description = description;
            Sound = sound;
        }

        public int Seconds { get; private set; }

        public string Description { get; private set; }

        public bool Sound { get; private set; }

        /// <summary>
        /// Only a reminder in the future with a text is scheduled.
        /// </summary>
        public bool IsValid
        {
            get { return Seconds > 0 && !string.IsNullOrEmpty(Description); }
        }
    }
}
