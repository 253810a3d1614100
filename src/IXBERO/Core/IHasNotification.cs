namespace IXBERO.Core
{
    /// <summary>
    /// Something that wants local reminders; asked for them each time they are scheduled.
    /// </summary>
    public interface IHasNotification
    {
        PlannedNotification[] GetNotifications();
    }
}
