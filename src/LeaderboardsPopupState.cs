/*
 * Popup state showing a global or country leaderboard, each paired with the player's personal
 * board. Both switch methods build their query from the game state's level, population and level
 * progress, and pass the two results to the view. Entering the state always starts on the global
 * board. The service and game-state singletons are fetched lazily and cached. OpenLoginPopup
 * requests the login popup first and then closes this one.
 */
using IXBERO.Cloud;
using IXBERO.Core;
using UnityEngine;

public class LeaderboardsPopupState : PopupBaseState
{
    private CIGQuanoTroServices _quanotro;
    private CIGGameState _state;

    public LeaderboardsPopupState()
    {
    }

    public CIGQuanoTroServices QuanoTro
    {
        get
        {
            // The instance is cached after the first lookup; if Instance is null the field stays
            // null and is looked up again next time.
            if (_quanotro == null)
            {
                _quanotro = CIGQuanoTroServices.Instance;
            }

            return _quanotro;
        }
    }

    public CIGGameState State
    {
        get
        {
            if (_state == null)
            {
                _state = CIGGameState.Instance;
            }

            return _state;
        }
    }

    public override void Enter(State oldState)
    {
        base.Enter(oldState);

        SwitchToGlobal();
    }

    public void SwitchToGlobal()
    {
        Debug.Log(string.Format("My Rank from the server: {0}", QuanoTro.Leaderboards.GlobalRank));

        int level = State.Level;
        int population = State.Population;
        // Progress becomes a whole percentage, e.g. 0.347 times 100 gives 34.7, which rounds to
        // 35.
        int progress = (int)Mathf.Round(State.LevelProgress * 100);

        int cost = 0;

        Leaderboard globalLeaderboard = QuanoTro.GetGlobalLeaderboard(level, population, progress, cost);
        Leaderboard personalGlobalLeaderboard = QuanoTro.GetPersonalGlobalLeaderboard(level, population, progress, cost);
        ((LeaderboardsPopupView)View).SetLeaderboard(globalLeaderboard, personalGlobalLeaderboard);
    }

    public void SwitchToCountry()
    {
        int level = State.Level;
        int population = State.Population;
        int progress = (int)Mathf.Round(State.LevelProgress * 100);

        int cost = 0;

        Leaderboard countryLeaderboard = QuanoTro.GetCountryLeaderboard(level, population, progress, cost);
        Leaderboard personalCountryLeaderboard = QuanoTro.GetPersonalCountryLeaderboard(level, population, progress, cost);
        ((LeaderboardsPopupView)View).SetLeaderboard(countryLeaderboard, personalCountryLeaderboard);
    }

    public void OpenLoginPopup()
    {
        PopupManager.Instance.RequestFirstPopup<SSPLoginPopupState>(null);
        this.ClosePopup();
    }

}
