namespace IXBERO.Cloud
{
    /// <summary>
    /// Why refreshing the friends and gifts inbox failed.
    /// </summary>
    public enum InboxErrors
    {
        GeneralError,
        NoInternet,
        PlayernamesNotLoggedIn
    }
}
