using System;
using System.Collections;
using LanvoRix;

/// <summary>
/// A building that earns Profit every profitTime seconds with the employees the city gives it and
/// the power it gets. ProfitLoopBehaviour waits for the profit, shows the cash icon, waits for the
/// player's click and collects.
/// </summary>
public class CIGCommercialBuilding : CIGBuilding
{
    /// <summary>
    /// Seconds between two profits.
    /// </summary>
    public int profitTime;

    /// <summary>
    /// The running profit wait; null while none runs.
    /// </summary>
    protected IEnumerator profitRoutine;

    /// <summary>
    /// The running wait for the player's click on the profit icon.
    /// </summary>
    protected IEnumerator clickRoutine;

    protected override decimal MaxFacilitiesConstructionGold
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// What the next collection pays.
    /// </summary>
    public virtual Currencies Profit
    {
        get { throw new NotImplementedException(); }
    }

    public int Employees
    {
        get { throw new NotImplementedException(); }
    }

    public int MaxEmployees
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The part of the needed power the building lacks, 0 to 100.
    /// </summary>
    public int PowerShortagePercentage
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Seconds until the next profit.
    /// </summary>
    public int ProfitTimeLeft
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// How far the profit wait has come, 0 to 100.
    /// </summary>
    public int ProfitTimePercentage
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// Whether the building earns all it can (shown as a green cash icon).
    /// </summary>
    public bool IsProfitPotentialMaxed
    {
        get { throw new NotImplementedException(); }
    }

    protected virtual IEnumerator ProfitLoopBehaviour()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Yields the absolute time at which the next profit is ready.
    /// </summary>
    protected virtual IEnumerator WaitForProfit()
    {
        throw new NotImplementedException();
    }

    protected virtual bool IsProfitMaxed(Currencies profit)
    {
        throw new NotImplementedException();
    }

    protected virtual void CollectProfit(Currencies profit, bool maxed, int percentageOfProfit = 100)
    {
        throw new NotImplementedException();
    }

    protected virtual string GetTimeUntilProfitString(string timeLeftString)
    {
        throw new NotImplementedException();
    }

    protected virtual string GetCurrentProfitString()
    {
        throw new NotImplementedException();
    }

    protected virtual string GetUpgradeOptionCommercialString()
    {
        throw new NotImplementedException();
    }

    protected void ShowProfitIcon(bool maxed)
    {
        throw new NotImplementedException();
    }

    protected void HideProfitIcon()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Waits until the player clicks the profit icon.
    /// </summary>
    protected IEnumerator WaitForClick()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The triangular number of level: 0, 1, 3, 6, 10...
    /// </summary>
    protected static int TriangularFactor(int level)
    {
        return level * (level + 1) / 2;
    }

    /// <summary>
    /// The jobs the building offers at level.
    /// </summary>
    protected int UpgradeJobs(int level)
    {
        throw new NotImplementedException();
    }
}
