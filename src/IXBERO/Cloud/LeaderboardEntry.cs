/*
 * Holds one leaderboard row: the install id, a name, four scores, a rank and whether the row came
 * from the server. It converts that row to and from a string-keyed dictionary. ToStorage and
 * FromStorage use the same eight keys, so a row written by one reads back unchanged through the
 * other. Outside FromStorage, Sagid is set only by the constructor, and the rank changes only
 * through SetRank.
 */
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    /// <summary>
    /// One row of a leaderboard, keyed by the install id (Sagid). Stored inside the board's
    /// StorableList, so it loads through the parameterless constructor and FromStorage.
    /// </summary>
    public class LeaderboardEntry : IStorable
    {
        private int _rank;
        private bool _verified;

        /// <summary>
        /// Leaves every field at its default value, so that FromStorage can fill them in.
        /// </summary>
        public LeaderboardEntry() { }

        /// <param name="verified">False for an entry the game made itself rather than one read from the server.</param>
        public LeaderboardEntry(string sagid, string username, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore, int rank, bool verified)
        {
            Sagid = sagid;
            Username = username;
            PrimaryScore = primaryScore;
            SecondaryScore = secondaryScore;
            TertiaryScore = tertiaryScore;
            QuaternaryScore = quaternaryScore;
            // The rank given here or through SetRank is kept privately and leaves the object only
            // through ToStorage.
            _rank = rank;
            _verified = verified;
        }

        public string Sagid { get; private set; }
        public string Username { get; set; }
        public int PrimaryScore { get; set; }
        public int SecondaryScore { get; set; }
        public int TertiaryScore { get; set; }
        public int QuaternaryScore { get; set; }

        public void SetRank(int rank)
        {
            _rank = rank;
        }

        public void FromStorage(IDictionary<string, object> dict)
        {
            Sagid = dict.Get("sagid", null) as string;
            Username = dict.Get("username", null) as string;
            PrimaryScore = dict.GetInt("primary", 0);
            SecondaryScore = dict.GetInt("secondary", 0);
            TertiaryScore = dict.GetInt("tertiary", 0);
            QuaternaryScore = dict.GetInt("quaternary", 0);
            // The defaults passed here are 0 for the scores and the rank and false for verified.
            // Sagid and Username use as casts, so a stored value that is not a string becomes
            // null.
            _rank = dict.GetInt("rank", 0);
            _verified = dict.GetBoolean("verified", false);
        }

        public IDictionary<string, object> ToStorage()
        {
            return new Dictionary<string, object>()
            {
                { "sagid", Sagid },
                { "username", Username },
                { "primary", PrimaryScore },
                { "secondary", SecondaryScore },
                { "tertiary", TertiaryScore },
                { "quaternary", QuaternaryScore },
                { "rank", _rank },
                { "verified", _verified }
            };
        }
    }
}
