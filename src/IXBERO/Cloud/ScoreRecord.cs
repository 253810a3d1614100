namespace IXBERO.Cloud
{
    /// <summary>
    /// One player's scores as sent to the leaderboard server, signed with Signature.
    /// </summary>
    public class ScoreRecord
    {
        public int PrimaryScore { get; set; }
        public int SecondaryScore { get; set; }
        public int TertiaryScore { get; set; }
        public int QuaternaryScore { get; set; }
        public string Username { get; set; }
        /// <summary>The player's account id (PlayerUuid).</summary>
        public string Sauid { get; set; }
        /// <summary>The install's id (InstallUuid), which identifies the entry on the boards.</summary>
        public string Sagid { get; set; }
        public string GameUuid { get; set; }
        public string CountryCode { get; set; }
        public string Signature { get; set; }
    }
}
