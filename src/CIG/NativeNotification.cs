/*
 * Holds one local notification's delay, text, sound flag and badge number, all set once by a
 * constructor; Notifier.ScheduleNotification prints its delay, title and body as a line.
 */
namespace CIG
{
    /// <summary>
    /// A local notification for the device: shown after SecondsFromNow seconds, or at once.
    /// </summary>
    public class NativeNotification
    {
        public enum DeliveryType
        {
            Immediate
        }

        public NativeNotification(int secondsFromNow, string title, string body, bool sound, int badgeNumber)
        {
            SecondsFromNow = secondsFromNow;
            Title = title;
            Body = body;
            Sound = sound;
            BadgeNumber = badgeNumber;
        }

        /// <summary>
        /// The delivery type is not stored: this overload chains with zero seconds, so an Immediate
        /// notification has SecondsFromNow 0.
        /// </summary>
        public NativeNotification(DeliveryType deliveryType, string title, string body, bool sound, int badgeNumber)
            : this(0, title, body, sound, badgeNumber)
        {
        }

        public int SecondsFromNow { get; private set; }
        public string Title { get; private set; }
        public string Body { get; private set; }
        public bool Sound { get; private set; }
        public int BadgeNumber { get; private set; }
    }
}
