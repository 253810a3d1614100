namespace IXBERO.Cloud
{
    /// <summary>
    /// Why a gift request failed.
    /// </summary>
    public enum GiftErrors
    {
        GeneralError,
        ConcurrencyError,
        NoInternet,
        PlayernamesNotLoggedIn,
        MaxReached,
        AlreadyClaimed
    }
}
