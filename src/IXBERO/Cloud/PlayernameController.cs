using System;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Player names on the game's cloud server.
    /// </summary>
    public class PlayernameController : IPlayernameController
    {
        private string _quanoTroGameId;
        private int _gameId;
        private string _uniqueDeviceId;

        public PlayernameController(string quanoTroGameId, int gameId, string uniqueDeviceId)
        {
            _quanoTroGameId = quanoTroGameId;
            _gameId = gameId;
            _uniqueDeviceId = uniqueDeviceId;
        }

        public string InstallUuid { get; private set; }
        public string PlayerUuid { get; private set; }
        public string PlayerName { get; private set; }
        public bool IsInstallRegistered { get; private set; }
        public bool IsLinkedToPlayerName { get; private set; }
        public bool IsPlayerLoggedIn { get; private set; }

        public bool IsValidPassword(string password)
        {
            throw new NotImplementedException();
        }

        public bool IsValidPlayername(string playername)
        {
            throw new NotImplementedException();
        }

        public void RegisterInstall()
        {
            throw new NotImplementedException();
        }

        public void LogOutPlayer()
        {
            throw new NotImplementedException();
        }

        public CloudRequest<PlayernameErrors?> CreatePlayerName(string playername, string password)
        {
            throw new NotImplementedException();
        }

        public CloudRequest<PlayernameErrors?> LinkToPlayerName(string playername, string password)
        {
            throw new NotImplementedException();
        }
    }
}
