using System;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Leaderboards on the game's cloud server, kept under storageKey and refreshed every
    /// updateIntervalLB seconds.
    /// </summary>
    public class LeaderboardController : ILeaderboardController
    {
        private IPlayernameController _playernames;
        private string _storageKey;
        private string _countryCode;
        private int _maxEntries;
        private int _updateInterval;
        private string _quanoTroGameId;
        private int _gameId;

        public LeaderboardController(IPlayernameController playernames, string storageKey, string countryCode, int maxEntries, int updateIntervalLB, string quanotro_game_id, int game_id)
        {
            _playernames = playernames;
            _storageKey = storageKey;
            _countryCode = countryCode;
            _maxEntries = maxEntries;
            _updateInterval = updateIntervalLB;
            _quanoTroGameId = quanotro_game_id;
            _gameId = game_id;
        }

        public int GlobalRank { get; private set; }

        public Leaderboard GetGlobalTop()
        {
            throw new NotImplementedException();
        }

        public Leaderboard GetGlobalLocal()
        {
            throw new NotImplementedException();
        }

        public Leaderboard GetCountryTop()
        {
            throw new NotImplementedException();
        }

        public Leaderboard GetCountryLocal()
        {
            throw new NotImplementedException();
        }

        public string SignRecord(ScoreRecord record, string secret)
        {
            throw new NotImplementedException();
        }

        public void UpdateScore(ScoreRecord record)
        {
            throw new NotImplementedException();
        }

        public void UpdateLeaderboards()
        {
            throw new NotImplementedException();
        }
    }
}
