/*
 * Fetches the game's leaderboards from the cloud server and serves them from the stored reply.
 * UpdateScore posts a signed score and keeps that pending request. UpdateLeaderboards runs a
 * coroutine that first waits for the post, then asks for this install's boards and stores the raw
 * reply text in the Player storage dictionary. GlobalRank and the four getters parse that stored
 * text again on every call, so they show the last successful reply and give an empty board or rank
 * 0 before any reply has arrived.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using IXBERO.Cloud.Crypto;
using IXBERO.Storage;
using UnityEngine;

namespace IXBERO.Cloud
{
    /// <summary>
    /// Leaderboards on the game's cloud server: the server's last answer is kept under storageKey
    /// in the Player storage (written with the game's next save), and each getter makes a fresh
    /// board from it.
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
        /// <summary>
        /// Holds the most recent score post, so that the next boards refresh can wait for it. Each
        /// UpdateScore call replaces it.
        /// </summary>
        private WWW _scoreRequest;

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

        /// <summary>The install's place on the global board, 0 while it has none.</summary>
        public int GlobalRank
        {
            get
            {
                JsonNode boards = Boards;
                return boards == null ? 0 : (int)boards["rank"];
            }
        }

        public Leaderboard GetGlobalTop()
        {
            return Board("global_top");
        }

        public Leaderboard GetGlobalLocal()
        {
            return Board("global_local");
        }

        public Leaderboard GetCountryTop()
        {
            return Board("country_top");
        }

        public Leaderboard GetCountryLocal()
        {
            return Board("country_local");
        }

        /// <summary>HMAC-SHA256 of the record's fields, in lowercase hex.</summary>
        public string SignRecord(ScoreRecord record, string secret)
        {
            // The fields are joined with "|" in a fixed order, and the server must build the same
            // string, so changing the order or the separator changes every signature. Example:
            // Sagid "a", Sauid "b", Username "n", scores 5, 0, 0 and 0, GameUuid "g" and
            // CountryCode "DE" give "a|b|n|5|0|0|0|g|DE".
            string data = string.Join("|", record.Sagid, record.Sauid, record.Username, record.PrimaryScore, record.SecondaryScore,
                record.TertiaryScore, record.QuaternaryScore, record.GameUuid, record.CountryCode);
            byte[] hash = new HmacSha256(Encoding.UTF8.GetBytes(secret)).ComputeHash(Encoding.UTF8.GetBytes(data));
            // Each hash byte becomes two lowercase hex digits, so the byte 10 becomes "0a" and the
            // text is twice as long as the hash.
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }

        /// <summary>Sends the record; the next refresh of the boards waits for it.</summary>
        public void UpdateScore(ScoreRecord record)
        {
            // The signature is taken from record.Signature and is not computed here, so
            // SignRecord's value has to be placed in the record before this call. Each score is
            // sent as its decimal text.
            _scoreRequest = PlayernameController.Post("score", "sagid", record.Sagid, "sauid", record.Sauid, "username", record.Username,
                "primary", record.PrimaryScore.ToString(), "secondary", record.SecondaryScore.ToString(), "tertiary", record.TertiaryScore.ToString(),
                "quaternary", record.QuaternaryScore.ToString(), "game", record.GameUuid, "country", record.CountryCode, "signature", record.Signature);
        }

        public void UpdateLeaderboards()
        {
            // Returns at once. The stored boards change only later, when the coroutine's request
            // succeeds.
            CloudRequestRunner.StartCoroutine(CoUpdateLeaderboards());
        }

        private IEnumerator CoUpdateLeaderboards()
        {
            // Yielding on the score post means the boards request is sent only after the post has
            // finished.
            if (_scoreRequest != null)
            {
                yield return _scoreRequest;
            }
            // Identifies the board by the install id, not the player id, and sends _maxEntries as
            // the size.
            WWW request = PlayernameController.Post("boards", "sagid", _playernames.InstallUuid, "country", _countryCode, "size", _maxEntries.ToString());
            yield return request;
            // On failure nothing is written, so the getters keep serving the previous reply.
            if (request.error != null)
            {
                Debug.LogWarning("LeaderboardController: the boards were not loaded (" + (request.error ?? request.text) + ").");
                yield break;
            }
            Storage.Storage.Get(StorageLifecycle.Player).GetDictionary(_storageKey)["boards"] = request.text;
        }

        private JsonNode Boards
        {
            get
            {
                object boards;
                // No parsed tree is cached; each access casts the stored value to string and
                // parses it again.
                return Storage.Storage.Get(StorageLifecycle.Player).GetDictionary(_storageKey).TryGetValue("boards", out boards) ? JsonNode.Parse((string)boards) : null;
            }
        }

        /// <summary>Empty until the server has answered once.</summary>
        private Leaderboard Board(string name)
        {
            JsonNode boards = Boards;
            if (boards == null)
            {
                // Before any reply, the board is built from _maxEntries and a first rank of 1,
                // with no entry list.
                return new Leaderboard(_maxEntries, 1);
            }
            // Each server row becomes a verified entry with rank 0; first_rank goes to the board
            // instead of to the entries.
            List<LeaderboardEntry> entries = boards[name]["entries"].AsArray().Select(entry => new LeaderboardEntry((string)entry["sagid"], (string)entry["username"],
                (int)entry["primary"], (int)entry["secondary"], (int)entry["tertiary"], (int)entry["quaternary"], 0, true)).ToList();
            return new Leaderboard(_maxEntries, (int)boards[name]["first_rank"], entries);
        }
    }
}
