namespace IXBERO.Cloud
{
    /// <summary>
    /// The game's leaderboards, cached locally and refreshed from the server; the getters return
    /// the cached boards at once.
    /// </summary>
    public interface ILeaderboardController
    {
        int GlobalRank { get; }

        Leaderboard GetGlobalTop();
        Leaderboard GetGlobalLocal();
        Leaderboard GetCountryTop();
        Leaderboard GetCountryLocal();

        /// <summary>
        /// The signature the server checks the record against, made with the secret.
        /// </summary>
        string SignRecord(ScoreRecord record, string secret);
        void UpdateScore(ScoreRecord record);
        void UpdateLeaderboards();
    }
}
