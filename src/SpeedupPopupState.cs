/*
 * Offers a timewarp for gold. Enter works out the cost and duration from the island level and
 * shows them. Confirm spends the gold and, only if that succeeds, tracks it, speeds up the island
 * and closes.
 */
using UnityEngine;
using LanvoRix;
using LanvoRix.Tracking;
using IXBERO.Core;
public class SpeedupPopupState : PopupBaseState
{
	private int cost;
	private int minutes;

    private CIGGameState gameState;
    private CityIsland island;
	
	public override void Init()
	{
		base.Init();

        GameObject islandObject = GameObject.Find("/Island");
        gameState = islandObject.GetComponent<CIGGameState>();
        island = islandObject.GetComponent<CityIsland>();
	}
	
	public override void Enter(State oldState)
	{
		base.Enter (oldState);

		// Defaults are reset on each Enter. With different settings allowed, levels 20–39 get 20
		// minutes for 2 gold, levels 40–59 get 30 for 3, and level 60 or more gets 45 for 4; e.g.
		// level 45 shows "3" and "30:00".
		cost = 2;
		minutes = 15;

        // Speedup cost depends on island level
        if(SingletonMonobehaviour<CIGVariables>.Instance.AllowDifferentTimewarpSettings)
        {
            int level = gameState.Level;
            if(level >= 20)
            {
                if(level < 40)
                {
                    minutes = 20;
                }
                else if (level < 60)
                {
                    cost = 3;
                    minutes = 30;
                }
                else
                {
                    cost = 4;
                    minutes = 45;
                }
            }
        }

        ((SpeedupPopupView)View).UpdateInfo(cost.ToString(), minutes.ToString() + ":00");
	}

	public void Confirm()
	{
        gameState.SpendCurrencies(new Currencies("Gold", cost), true, (success, spentCurrency) => 
        {
            if (success) 
            {
                Singleton<Trackers>.Instance.Track(new MinGold("Timewarp", cost, string.Format("{0}:00", minutes)));

                // The duration is passed as minutes * 60, e.g. 1800 for 30 minutes.
                island.StartSpeedup(minutes * 60);

                ClosePopup();
            }
        });
	}

	public void Cancel()
	{
		ClosePopup();
	}
}
