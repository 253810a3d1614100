namespace IXBERO.Cloud
{
    /// <summary>
    /// Why creating or linking a player name failed.
    /// </summary>
    public enum PlayernameErrors
    {
        GeneralError,
        DuplicatePlayername,
        ProfanePlayername,
        PlayernameNotFound,
        IncorrectPassword
    }
}
