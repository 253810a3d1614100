/*
 * Connects the game to the QuanoTro player-name and leaderboard services. Start reads the country
 * code and creates the player-name controller, then passes it to the leaderboard controller and
 * registers the install if needed. Start then launches a coroutine that submits the current level,
 * population and rounded progress as a signed score record, and refreshes the boards. The
 * leaderboard getters fetch a board and sort it with the shared comparison, then put the scores
 * passed in into the local install's entry. Playernames and Leaderboards are shared by every
 * method and are null before Start and after OnDestroy.
 */
using UnityEngine;
using System.Collections;
using IXBERO.Core;
using IXBERO.Cloud;
using System;

public sealed class CIGQuanoTroServices : SingletonMonobehaviour<CIGQuanoTroServices>
{
    public const string QuanoTroGameId = "YOUR_GAME_ID_PLACEHOLDER";

    private int[] key1 = { 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 93, 94 };
    private const string key2 = "LEADERBOARD_SECRET_PLACEHOLDER";

    public IPlayernameController Playernames { get; private set; }
    public ILeaderboardController Leaderboards { get; private set; }

    /// <summary>
    /// Stays "xx" until Start reads the device country. Every score record and the leaderboard
    /// controller take this value.
    /// </summary>
    string _countryCode = "xx";

    public void LogoutQuanoTroPlayer()
    {
        Playernames.LogOutPlayer();
    }

    public string LocalizeServerErrorCode(PlayernameErrors error)
    {
        // Only a duplicate name gets its own message. Any error not listed here falls through to
        // the generic SSP_ERROR text.
        switch (error)
        {
            case PlayernameErrors.DuplicatePlayername:
                return Localization.Get("SSP_DUPLICATE_USER", true);
            case PlayernameErrors.ProfanePlayername:
                return Localization.Get("SSP_INVALID_USERNAME_OR_PASSWORD", true); // Don't want to communicate 'profane playername' directly
            case PlayernameErrors.PlayernameNotFound:
                return Localization.Get("SSP_INVALID_USERNAME_OR_PASSWORD", true); // Don't want to communicate 'playername not found' directly
            case PlayernameErrors.IncorrectPassword:
                return Localization.Get("SSP_INVALID_USERNAME_OR_PASSWORD", true); // Don't want to communicate 'incorrect password'[sic] directly
            default:
                return Localization.Get("SSP_ERROR", true);
        }
    }

    public void UpdateScore(int score1, int score2, int score3, int score4)
    {
        // Returns quietly when the game state or the multiplatform manager is missing, so the
        // periodic loop can call this at any time.
        if (CIGGameState.IsAvailable == false) return;

        var GameState = CIGGameState.Instance;
        var MP = LanvoRix.Singleton<LanvoRix.MultiplatformManager>.Instance;

        if (GameState == null || MP == null) return;

        // A score is sent only when the install is registered, linked to a player name and logged
        // in. Otherwise the call does nothing.
        if (Playernames.IsInstallRegistered && Playernames.IsLinkedToPlayerName && Playernames.IsPlayerLoggedIn)
        {
            var data = new ScoreRecord {
                PrimaryScore = score1,
                SecondaryScore = score2,
                TertiaryScore = score3,
                QuaternaryScore = score4,
                Username = Playernames.PlayerName,
                Sauid = Playernames.PlayerUuid,
                Sagid = Playernames.InstallUuid,
                GameUuid = QuanoTroGameId,
                CountryCode = this._countryCode
            };

            // Signing has to come after every field is filled, because the signature is computed
            // over the record as built. A field changed after this line would not be covered.
            data.Signature = Leaderboards.SignRecord(data, LeaderboardSecret());

            Leaderboards.UpdateScore(data);
        }
    }

    public bool IsLogedInAndLinked()
    {
        return Playernames.IsLinkedToPlayerName && Playernames.IsPlayerLoggedIn;
    }

    public string GetPlayerName()
    {
        return Playernames.PlayerName;
    }

    public bool IsValidUsernameAndPassword(string username, string password)
    {
        return Playernames.IsValidPassword(password) && Playernames.IsValidPlayername(username);
    }

    public Leaderboard GetGlobalLeaderboard(int score1, int score2, int score3, int score4)
    {
        // The board is sorted before the player's entry is touched, and UpdateRecord gets the same
        // comparison.
        var Leaderboard = Leaderboards.GetGlobalTop().ReOrder(LeaderboardSort);
        if (Playernames.IsLinkedToPlayerName)
        {
            Leaderboard.UpdateRecord(Playernames.InstallUuid, Playernames.PlayerName, score1, score2, score3, score4, LeaderboardSort);
        }
        return Leaderboard;
    }

    public Leaderboard GetPersonalGlobalLeaderboard(int score1, int score2, int score3, int score4)
    {
        var Leaderboard = Leaderboards.GetGlobalLocal().ReOrder(LeaderboardSort);
        // An empty personal board is returned as it is. No entry is added, and there is nothing to
        // shrink.
        if (Leaderboard.Records.Count > 0)
        {
            Leaderboard.UpdateRecord(Playernames.InstallUuid, Playernames.PlayerName, score1, score2, score3, score4, LeaderboardSort);
            // The personal board is trimmed around this install's entry, using the size argument 4
            // with the same ordering.
            Leaderboard.ShrinkBoardAround(Playernames.InstallUuid, 4, LeaderboardSort);
        }
        return Leaderboard;
    }

    public Leaderboard GetCountryLeaderboard(int score1, int score2, int score3, int score4)
    {
        var Leaderboard = Leaderboards.GetCountryTop().ReOrder(LeaderboardSort);
        if (Playernames.IsLinkedToPlayerName)
        {
            Leaderboard.UpdateRecord(Playernames.InstallUuid, Playernames.PlayerName, score1, score2, score3, score4, LeaderboardSort);
        }
        return Leaderboard;
    }

    public Leaderboard GetPersonalCountryLeaderboard(int score1, int score2, int score3, int score4)
    {
        var Leaderboard = Leaderboards.GetCountryLocal().ReOrder(LeaderboardSort);
        if (Leaderboard.Records.Count > 0)
        {
            Leaderboard.UpdateRecord(Playernames.InstallUuid, Playernames.PlayerName, score1, score2, score3, score4, LeaderboardSort);
            Leaderboard.ShrinkBoardAround(Playernames.InstallUuid, 4, LeaderboardSort);
        }
        return Leaderboard;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {
        // The country code is read first because the leaderboard controller below takes it at
        // construction.
        _countryCode = LanvoRix.Singleton<LanvoRix.MultiplatformManager>.Instance.NativeBindings.CountryCode;
        // The leaderboard controller takes this player-name controller, so this one has to be
        // created first.
        Playernames = new PlayernameController(QuanoTroGameId, 21208, LanvoRix.Singleton<LanvoRix.MultiplatformManager>.Instance.NativeBindings.UniqueID);
        Leaderboards = new LeaderboardController(Playernames, "boards", _countryCode, maxEntries: 100, updateIntervalLB: 900, quanotro_game_id: QuanoTroGameId, game_id: 21208);

        if (Playernames.IsInstallRegistered == false)
            Playernames.RegisterInstall();

        // The coroutine starts last, since its loop uses the Leaderboards created above.
        StartCoroutine(periodicUpdate());
    }

    protected override void OnDestroy()
    {
        // Once these are cleared, any later call to the methods above would find no controllers.
        Playernames = null;
        Leaderboards = null;
    }

    IEnumerator periodicUpdate()
    {
        // The first refresh comes 15 seconds after Start, then every 900 seconds (15 minutes), the
        // same interval given to the controller, each with the scores the leaderboards popup shows.
        // The loop ends only when the coroutine's object stops or is destroyed.
        yield return new WaitForSeconds(15f);
        while (true)
        {
            if (CIGGameState.IsAvailable)
            {
                UpdateScore(CIGGameState.Instance.Level, CIGGameState.Instance.Population, (int)Mathf.Round(CIGGameState.Instance.LevelProgress * 100), 0);
            }
            Leaderboards.UpdateLeaderboards();
            yield return new WaitForSeconds(900f);
        }
    }

    /// <summary>
    /// Builds the signing secret one character at a time: each key1 entry minus 65 is an index into
    /// key2. For example, an entry of 65 picks key2[0]. An entry outside 65 up to 64 plus key2's
    /// length makes the indexing throw.
    /// </summary>
    string LeaderboardSecret()
    {
        var result = string.Empty;
        foreach (var r in key1)
        {
            result += key2[(r - 65)];
        }
        return result;
    }

    /// <summary>
    /// The parameters are named (y, x), so subtracting the first argument from the second gives
    /// descending order. For example, primary scores 10 and 7 return 7 − 10 = −3, which puts the 10
    /// first. Ties go on to the secondary, tertiary and quaternary scores.
    /// </summary>
    Comparison<LeaderboardEntry> LeaderboardSort = (y, x) =>
    {
        if (x.PrimaryScore != y.PrimaryScore) return x.PrimaryScore - y.PrimaryScore;
        if (x.SecondaryScore != y.SecondaryScore) return x.SecondaryScore - y.SecondaryScore;
        if (x.TertiaryScore != y.TertiaryScore) return x.TertiaryScore - y.TertiaryScore;
        return x.QuaternaryScore - y.QuaternaryScore;
    };
}
