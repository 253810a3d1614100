namespace IXBERO.Cloud
{
    /// <summary>
    /// The online identity: an install registered anonymously (InstallUuid), which can be linked to
    /// a player name with a password (PlayerUuid).
    /// </summary>
    public interface IPlayernameController
    {
        string InstallUuid { get; }
        string PlayerUuid { get; }
        string PlayerName { get; }
        bool IsInstallRegistered { get; }
        bool IsLinkedToPlayerName { get; }
        bool IsPlayerLoggedIn { get; }

        bool IsValidPassword(string password);
        bool IsValidPlayername(string playername);

        void RegisterInstall();
        void LogOutPlayer();

        CloudRequest<PlayernameErrors?> CreatePlayerName(string playername, string password);
        CloudRequest<PlayernameErrors?> LinkToPlayerName(string playername, string password);
    }
}
