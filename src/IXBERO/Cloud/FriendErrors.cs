namespace IXBERO.Cloud
{
    /// <summary>
    /// Why a friends request failed.
    /// </summary>
    public enum FriendErrors
    {
        GeneralError,
        NoInternet
    }
}
