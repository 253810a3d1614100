using System;

namespace CIG
{
    /// <summary>
    /// The device's local notifications. The device is not rebuilt here: a scheduled notification
    /// is printed as a line and nothing is kept, so there is nothing to cancel.
    /// </summary>
    public static class Notifier
    {
        public static void ScheduleNotification(NativeNotification notification)
        {
            Console.WriteLine("Notification in {0}s: {1} — {2}", notification.SecondsFromNow, notification.Title, notification.Body);
        }

        public static void RequestPermissions()
        {
        }

        public static void CancelAllNotifications()
        {
        }
    }
}
