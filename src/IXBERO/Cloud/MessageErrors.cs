namespace IXBERO.Cloud
{
    /// <summary>
    /// Why a message request failed.
    /// </summary>
    public enum MessageErrors
    {
        GeneralError,
        ConcurrencyError,
        NoInternet,
        PlayernamesNotLoggedIn
    }
}
