/*
 * Holds a list of planned test notifications and registers itself with the local notification
 * manager on construction, which can then read them through GetNotifications. The finalizer
 * unregisters it only if that manager is still available.
 */
using System.Collections.Generic;
using IXBERO.Core;

public class TestNotificationsManager : IHasNotification
{
    List<PlannedNotification> _testNotifications = new List<PlannedNotification>();
    public List<PlannedNotification> TestNotifications => _testNotifications;

    public TestNotificationsManager()
    {
        CIGLocalNotificationManager.Instance.HasNotification(this);
    }
    ~TestNotificationsManager()
    {
        if (SingletonMonobehaviour<CIGLocalNotificationManager>.IsAvailable)
            CIGLocalNotificationManager.Instance.NoLongerHasNotification(this);
    }


    public void ClearNotifications()
    {
        _testNotifications.Clear();
    }

    public PlannedNotification[] GetNotifications()
    {
        // Returns a copy, so later edits to the list do not change an array already handed out.
        return _testNotifications.ToArray();
    }

    public void AddTestNotification(int seconds, string description, bool sound = true)
    {
        PlannedNotification notification = new PlannedNotification(seconds, description, sound);
        _testNotifications.Add(notification);
    }

    public void DeleteTestNotification(int index)
    {
        _testNotifications.RemoveAt(index);
    }
}
