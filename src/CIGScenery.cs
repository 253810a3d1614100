using UnityEngine;

using LanvoRix;
using IXBERO.Core;
using CIGEnums;

public class CIGScenery : Scenery
{
    private CIGGameState gameState;
    private CIGAchievementManager achievements;
    private Transform cachedTransform;

    protected override void Awake()
    {
        base.Awake();

        cachedTransform = transform;
        GameObject island = GameObject.Find("/Island");
        gameState = island.GetComponent<CIGGameState>();
        achievements = island.GetComponent<CIGAchievementManager>();
    }

    /// <summary>
    /// Sets the demolish time and starts demolishing
    /// </summary>
    public override void StartDemolishing()
    {
        // Must be set before the base call, which starts demolishing.
        demolishTime = getDemolishTime();
        base.StartDemolishing();
    }

    /// <summary>
    /// Primary method to finalise demolishing serves as a catch all method for all demolish related functions
    /// </summary>
    public void FinaliseDemolish()
    {
        // Each finished demolish adds one to the rock-removal achievement, pays random XP, and
        // shows that amount at the scenery position.
        achievements.Remove_Rocks.Add(1);
        int xpGain = GetDemolishXP();
        gameState.EarnCurrencies(new Currencies("XP", xpGain));
        IconManager.Instance.Show(PlingType.XP, xpGain.ToString(), CachedTransform.position);
    }

    /// <summary>
    /// Fixed time to demolish a scenery piece
    /// </summary>
    /// <returns>Returns seconds</returns>
    public int getDemolishTime()
    {
        return 2;
    }

    /// <summary>
    /// The player will see this cost if they wish to remove the scenery
    /// </summary>
    /// <returns>Returns a currency</returns>
    public Currencies getDemolishCost()
    {
        // Cost grows by 500 Cash per level: at level 10 it is 2500 + 5000 = 7500.
        return new Currencies("Cash", 2500 + (500 * gameState.Level));
    }

    /// <summary>
    /// XP earned by player for removing scenery piece
    /// </summary>
    /// <returns>Returns a value which represents demolish XP</returns>
    public int GetDemolishXP()
    {
        int playerLevel = gameState.Level;
        int xpEarned = 0;
        // Integer Random.Range excludes its upper bound, so levels below 10 give 5–25 XP, 10–24
        // give 10–50, 25–49 give 20–100, and 50 or more give 25–150.
        if (playerLevel < 10)
        {
            xpEarned = Random.Range(5, 26);
        }
        else if (playerLevel < 25)
        {
            xpEarned = Random.Range(10, 51);
        }
        else if (playerLevel < 50)
        {
            xpEarned = Random.Range(20, 101);
        }
        else
        {
            xpEarned = Random.Range(25, 151);
        }
        return xpEarned;
    }


    public Transform CachedTransform
    {
        get
        {
            return cachedTransform;
        }
    }
}
