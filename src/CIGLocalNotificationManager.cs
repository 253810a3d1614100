/*
 * Collects local notifications from registered providers and hands them to the native notifier,
 * replacing whatever was scheduled before. Objects implementing IHasNotification register and
 * unregister themselves here. SetNotifications cancels everything, then gathers each provider's
 * valid notifications and schedules them. When the web service enables badges, it numbers the
 * badges in firing order. The planned list holds what was last scheduled and is cleared by
 * CancelAllNotifications.
 */
using System.Collections.Generic;
using IXBERO.Core;

public sealed class CIGLocalNotificationManager : SingletonMonobehaviour<CIGLocalNotificationManager>
{
    /// <summary>
    /// Providers asked for notifications by SetNotifications; a duplicate registration is refused
    /// with a warning.
    /// </summary>
    private List<IHasNotification> _hasNotifications = new List<IHasNotification>();
	private List<PlannedNotification> _plannedNotifications = new List<PlannedNotification>();

	public void HasNotification(IHasNotification hasNotification)
    {
        if (!_hasNotifications.Contains(hasNotification))
        {
            _hasNotifications.Add(hasNotification);
        }
        else
        {
            UnityEngine.Debug.LogWarning("HasNotifications already contains this IHasNotification!");
        }
    }

    /// <summary>
    /// Removing a provider that was never registered only logs a warning.
    /// </summary>
    public void NoLongerHasNotification(IHasNotification hasNoNotifiaction)
    {
        if (!_hasNotifications.Remove(hasNoNotifiaction))
        {
            UnityEngine.Debug.LogWarning("HasNotifications doesn't contain this IHasNotification!");
        }
    }

    public void RequestPermissions()
    {
        CIG.Notifier.RequestPermissions();
    }

    public List<PlannedNotification> SetNotifications()
    {
		// Native and planned notifications are cleared even when notifications are disabled, so
		// turning them off removes anything already scheduled.
		CancelAllNotifications();

        if (!CIGSettings.Instance.NotificationsEnabled)
            return new List<PlannedNotification>();

        var temporaryNotifications = new List<PlannedNotification>();

        var hasNotificationsCount = _hasNotifications.Count;

        for (int i = 0; i < hasNotificationsCount; i++)
        {
            var notifications = _hasNotifications[i].GetNotifications();

            for (int j = 0, length = notifications.Length; j < length; j++)
            {
                var notification = notifications[j];

                // Notifications whose IsValid is false are dropped before scheduling.
                if (!notification.IsValid)
                    continue;
                
                temporaryNotifications.Add(notification);
            }
        }

        // The count variable is reused here for the number of collected notifications.
        hasNotificationsCount = temporaryNotifications.Count;

        if (SingletonMonobehaviour<CIGWebService>.Instance.UseBadge)
        {
            // Sorting by delay makes badge numbers rise in firing order: delays of 60, 10 and 30
            // seconds become 10, 30 and 60 with badges 1, 2 and 3.
            temporaryNotifications.Sort((a, b) => a.Seconds.CompareTo(b.Seconds));

            for (int i = 0; i < hasNotificationsCount; i++)
            {
                var notification = temporaryNotifications[i];

                _plannedNotifications.Add(notification);

                var badgeNumber = i + 1;

                CIG.Notifier.ScheduleNotification(new CIG.NativeNotification(notification.Seconds, "Tropic Town - Island City Bay", notification.Description, notification.Sound, badgeNumber));
            }
        }
        else
        {
            // Without badges, notifications are scheduled in collection order with badge 0.
            for (int i = 0; i < hasNotificationsCount; i++)
            {
                var notification = temporaryNotifications[i];

                _plannedNotifications.Add(notification);

                CIG.Notifier.ScheduleNotification(new CIG.NativeNotification(notification.Seconds, "Tropic Town - Island City Bay", notification.Description, notification.Sound, 0));
            }
        }

		// Returns the same list that was scheduled, or an empty list when notifications are
		// disabled.
		return temporaryNotifications;
    }

    public void CancelAllNotifications()
    {
		_plannedNotifications.Clear();
		
		CIG.Notifier.CancelAllNotifications();
	}
}
