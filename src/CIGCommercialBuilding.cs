using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using UnityEngine;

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

    /// <summary>
    /// What a profit pays at the first level with every job filled and full power.
    /// </summary>
    public Currencies baseProfit;

    /// <summary>
    /// The jobs at the first level; each level adds a tenth.
    /// </summary>
    public int baseEmployees;

    /// <summary>
    /// Shows the profit's progress from 25 % of profitTime (CashProfitIcon); a tap on it
    /// collects a ready profit.
    /// </summary>
    public GameObject cashProfitIconPrefab;

    private GameObject _profitIcon;

    /// <summary>
    /// The finish time of a profit wait restored from a save; -1 when none was loaded.
    /// </summary>
    private double _profitReadyTime = -1;

    protected override decimal MaxFacilitiesConstructionGold
    {
        // Four gold plus the cash price in gold, at least one, as for power buildings.
        get { return 4 + Math.Max(1, CIGVariables.Instance.TranslateCashToGold(initialPurchasePrice.GetValue("Cash"))); }
    }

    /// <summary>
    /// What the next collection pays: baseProfit, a tenth more per triangular step of the level,
    /// in proportion to the jobs filled and the power the city can give.
    /// </summary>
    public virtual Currencies Profit
    {
        get
        {
            if (MaxEmployees == 0 || baseProfit == null)
            {
                return new Currencies();
            }
            decimal share = (1m + TriangularFactor(CurrentLevel) / 10m) * Employees / MaxEmployees * (100 - PowerShortagePercentage) / 100m;
            return (baseProfit * share).Round();
        }
    }

    /// <summary>
    /// The jobs filled: the city's people share the jobs of all commercial buildings alike.
    /// </summary>
    public int Employees
    {
        get
        {
            int jobs = gameState.Jobs;
            return jobs == 0 ? 0 : MaxEmployees * Math.Min(jobs, gameState.Population) / jobs;
        }
    }

    /// <summary>
    /// The jobs of a standing building with a road (when it needs one).
    /// </summary>
    public int MaxEmployees
    {
        get { return state != BuildingState.Normal || (checkForRoad && !HasRoad) ? 0 : UpgradeJobs(CurrentLevel); }
    }

    /// <summary>
    /// The part of the needed power the building lacks, 0 to 100: the city's shortage over what
    /// it consumes.
    /// </summary>
    public int PowerShortagePercentage
    {
        get
        {
            int shortage = GetGlobalPowerShortage();
            return PowerNeeded == 0 || shortage <= 0 ? 0 : Math.Min(100, 100 * shortage / gameState.PowerConsumption);
        }
    }

    /// <summary>
    /// Seconds until the next profit.
    /// </summary>
    public int ProfitTimeLeft
    {
        get { return (int)Math.Ceiling(Scheduler.TimeLeft(profitRoutine)); }
    }

    /// <summary>
    /// How far the profit wait has come, 0 to 100; 100 while the profit waits to be collected.
    /// </summary>
    public int ProfitTimePercentage
    {
        get
        {
            if (clickRoutine != null)
            {
                return 100;
            }
            return profitRoutine == null || profitTime <= 0 ? 0 : Math.Max(0, 100 - 100 * ProfitTimeLeft / profitTime);
        }
    }

    /// <summary>
    /// Whether the building earns all it can (shown as a green cash icon).
    /// </summary>
    public bool IsProfitPotentialMaxed
    {
        get { return IsProfitMaxed(Profit); }
    }

    /// <summary>
    /// Waits for each profit, shows it and collects it when the player taps it; each new wait is
    /// saved as it starts (WaitForProfit).
    /// </summary>
    protected virtual IEnumerator ProfitLoopBehaviour()
    {
        if (profitTime <= 0)
        {
            yield break;
        }
        while (true)
        {
            ShowProfitIcon(false);
            yield return profitRoutine = WaitForProfit();
            profitRoutine = null;

            Currencies profit = Profit;
            bool maxed = IsProfitMaxed(profit);
            ShowProfitIcon(maxed);
            yield return clickRoutine = WaitForClick();
            clickRoutine = null;

            HideProfitIcon();
            CollectProfit(profit, maxed);
        }
    }

    /// <summary>
    /// Yields the absolute time at which the next profit is ready; a new one is saved at once.
    /// </summary>
    protected virtual IEnumerator WaitForProfit()
    {
        if (_profitReadyTime < 0)
        {
            _profitReadyTime = Timing.time + profitTime;
            serializing.Serialize();
        }
        double readyTime = _profitReadyTime;
        _profitReadyTime = -1;
        yield return readyTime;
    }

    /// <summary>
    /// Every job filled and full power.
    /// </summary>
    protected virtual bool IsProfitMaxed(Currencies profit)
    {
        return MaxEmployees > 0 && Employees == MaxEmployees && PowerShortagePercentage == 0;
    }

    protected virtual void CollectProfit(Currencies profit, bool maxed, int percentageOfProfit = 100)
    {
        Currencies collected = (profit * percentageOfProfit / 100m).Round();
        if (!collected.IsEmpty())
        {
            gameState.EarnCurrencies(collected);
            ShowIcon(CIGEnums.PlingType.Cash_Green, Formatter.Instance.GameCurrency(collected.GetValue("Cash")));
        }
    }

    protected virtual string GetTimeUntilProfitString(string timeLeftString)
    {
        return string.Format(Localization.Get("time_until_profit"), timeLeftString);
    }

    protected virtual string GetCurrentProfitString()
    {
        return string.Format(Localization.Get("current_profit"), CIGUtilities.LocalizedString(Profit), Extensions.TimeLeftString(profitTime));
    }

    protected virtual string GetUpgradeOptionCommercialString()
    {
        int increasePercent = (int)Math.Round(((1m + TriangularFactor(CurrentLevel + 1) / 10m) / (1m + TriangularFactor(CurrentLevel) / 10m) - 1m) * 100m);
        return string.Format(Localization.Get("building_upgrade_option_commercial"), UpgradeJobs(CurrentLevel + 1), increasePercent + "%");
    }

    public override string InfoText(out bool requireRefresh, out bool canSpeedup)
    {
        if (state != BuildingState.Normal || IsUpgrading)
        {
            return base.InfoText(out requireRefresh, out canSpeedup);
        }
        requireRefresh = true;
        canSpeedup = false;
        if (checkForRoad && !HasRoad)
        {
            return Localization.Get("building_needs_road");
        }
        string text = GetCurrentProfitString();
        text += "\n" + GetTimeUntilProfitString(Extensions.TimeLeftString(ProfitTimeLeft));
        text += "\n" + string.Format(Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel);
        if (CanUpgrade)
        {
            text += "\n" + string.Format(Localization.Get("building_upgrade_option"), CurrentLevel + 1, CIGUtilities.LocalizedString(UpgradeCost));
            text += "\n" + GetUpgradeOptionCommercialString();
        }
        return text;
    }

    /// <summary>
    /// Puts up the profit icon (made once, a child of the building).
    /// </summary>
    protected void ShowProfitIcon(bool maxed)
    {
        if (_profitIcon == null)
        {
            if (cashProfitIconPrefab == null)
            {
                return;
            }
            _profitIcon = (GameObject)Instantiate(cashProfitIconPrefab);
            _profitIcon.transform.parent = transform;
            _profitIcon.transform.localPosition = cashProfitIconPrefab.transform.localPosition;
            Clickable.Instance(_profitIcon).OnClickEvent += ProfitIconClicked;
        }
        _profitIcon.SetActive(true);
    }

    protected void HideProfitIcon()
    {
        if (_profitIcon != null)
        {
            _profitIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Waits until the player clicks the profit icon (ProfitIconClicked ends it).
    /// </summary>
    protected IEnumerator WaitForClick()
    {
        while (true)
        {
            yield return null;
        }
    }

    /// <summary>
    /// A tap on a ready profit collects it; before that it opens the building's popup.
    /// </summary>
    private void ProfitIconClicked(GameObject target)
    {
        if (clickRoutine != null)
        {
            Scheduler.Instance.StopRoutine(clickRoutine);
        }
        else
        {
            ClickHandler(target);
        }
    }

    /// <summary>
    /// The profits start once the building stands, and go on after a load.
    /// </summary>
    protected override void OnConstructionCompleted()
    {
        base.OnConstructionCompleted();
        gameState.LoadValuesFromBuildings();
        Scheduler.Instance.StartRoutine(ProfitLoopBehaviour(), gameObject);
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();
        if (this != null && state == BuildingState.Normal)
        {
            Scheduler.Instance.StartRoutine(ProfitLoopBehaviour(), gameObject);
        }
    }

    protected override void OnUpgradeCompleted(double upgradedTime)
    {
        base.OnUpgradeCompleted(upgradedTime);
        gameState.LoadValuesFromBuildings();
    }

    protected override void OnDemolishStarted()
    {
        base.OnDemolishStarted();
        HideProfitIcon();
        gameState.LoadValuesFromBuildings();
    }

    public override void OnAdjacentRoadsChanged(GridTile road)
    {
        base.OnAdjacentRoadsChanged(road);
        gameState.LoadValuesFromBuildings();
    }

    /// <summary>
    /// A waiting profit keeps its finish time; a ready one is ready again after a load.
    /// </summary>
    protected override void OnSerialize(Dictionary<string, object> values)
    {
        base.OnSerialize(values);
        if (profitRoutine != null)
        {
            values["profitReady"] = profitRoutine.Current is double ? (double)profitRoutine.Current : _profitReadyTime;
        }
        else if (clickRoutine != null)
        {
            values["profitReady"] = 0d;
        }
    }

    protected override void OnDeserialize(Dictionary<string, object> values)
    {
        base.OnDeserialize(values);
        if (values.ContainsKey("profitReady"))
        {
            _profitReadyTime = (double)values["profitReady"];
        }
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
        return baseEmployees + level * baseEmployees / 10;
    }
}
