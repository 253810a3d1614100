using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The player's economy, level and city totals, and a store of named values. Everything is kept
/// in the "GameState" dictionary of the Game storage (CIGFirst migrates keys in the same place);
/// each value is stored under the name of its property, which is also the key ValueChanged
/// reports. XP is kept in Balance; reaching level L takes 50·L·(L−1) XP in all, divided by
/// CIGVariables.FactorForUpLevellingSpeed (100 XP to level 2, 300 to level 3, 600 to level 4...),
/// and each level reached pays LevelUpReward and shows LevelUpPopupState.
/// </summary>
public class CIGGameState : SingletonMonobehaviour<CIGGameState>
{
    private const string StorageKey = "GameState";

    /// <summary>
    /// What each level reached pays.
    /// </summary>
    public static readonly Currencies LevelUpReward = new Currencies("Gold", 1m);

    /// <summary>
    /// The balance a new game (empty Game storage) starts with.
    /// </summary>
    public Currencies initialBalance = new Currencies("Cash", 20000m, "Gold", 10m);

    private float _secondsOfMinute;
    private long _minutesPlayedInThisSession;

    /// <summary>
    /// Raised with key, old value and new value when a stored value changes.
    /// </summary>
    public event Action<string, object, object> ValueChanged;

    private static Dictionary<string, object> Values
    {
        get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
    }

    public Currencies Balance
    {
        get { return PeekValue<Currencies>("Balance", new Currencies()); }
    }

    public int Level
    {
        get { return PeekValue("Level", 1); }
    }

    /// <summary>
    /// How far the XP has come from this level towards the next, from 0 to 1.
    /// </summary>
    public float LevelProgress
    {
        get
        {
            int level = Level;
            decimal from = XPForLevel(level);
            decimal progress = (Balance.GetValue("XP") - from) / (XPForLevel(level + 1) - from);
            return Mathf.Clamp01((float)progress);
        }
    }

    public int Population
    {
        get { return PeekValue("Population", 0); }
    }

    public int Housing
    {
        get { return PeekValue("Housing", 0); }
    }

    public int Employees
    {
        get { return PeekValue("Employees", 0); }
    }

    public int Jobs
    {
        get { return PeekValue("Jobs", 0); }
    }

    public int Happiness
    {
        get { return PeekValue("Happiness", 0); }
    }

    /// <summary>
    /// The power the buildings produce.
    /// </summary>
    public int Power
    {
        get { return PeekValue("Power", 0); }
    }

    public int PowerConsumption
    {
        get { return PeekValue("PowerConsumption", 0); }
    }

    public int PowerNeeded
    {
        get { return PeekValue("PowerNeeded", 0); }
    }

    public long TotalMinutesPlayed
    {
        get { return PeekValue("TotalMinutesPlayed", 0L); }
    }

    /// <summary>
    /// Whole minutes of real time played since this island was loaded or the app last came back
    /// from the background.
    /// </summary>
    public long MinutesPlayedInThisSession
    {
        get { return _minutesPlayedInThisSession; }
    }

    /// <summary>
    /// Gold of chests bought but not yet collected.
    /// </summary>
    public decimal UnprocessedChestGold
    {
        get { return PeekValue("UnprocessedChestGold", 0m); }
        set { SetValue("UnprocessedChestGold", value); }
    }

    /// <summary>
    /// A new game starts at level 1 with initialBalance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (!Values.ContainsKey("Balance"))
        {
            SetValue("Balance", new Currencies(initialBalance ?? Currencies.Zero));
            SetValue("Level", 1);
        }
        // Chests bought but not collected before the last quit pay out now.
        if (UnprocessedChestGold > 0m)
        {
            EarnCurrencies(new Currencies("Gold", UnprocessedChestGold));
            UnprocessedChestGold = 0m;
        }
    }

    /// <summary>
    /// Counts real time played, whatever the time scale: each full minute adds one
    /// to TotalMinutesPlayed and MinutesPlayedInThisSession.
    /// </summary>
    private void Update()
    {
        _secondsOfMinute += Time.unscaledDeltaTime;
        while (_secondsOfMinute >= 60f)
        {
            _secondsOfMinute -= 60f;
            _minutesPlayedInThisSession++;
            SetValue("TotalMinutesPlayed", TotalMinutesPlayed + 1);
        }
    }

    /// <summary>
    /// Coming back from the background starts a new session.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            _secondsOfMinute = 0f;
            _minutesPlayedInThisSession = 0;
        }
    }

    /// <summary>
    /// A stored value without needing the instance; defaultValue when it is missing or of
    /// another type.
    /// </summary>
    public static T PeekValue<T>(string key, T defaultValue)
    {
        object value;
        if (Values.TryGetValue(key, out value) && value is T)
        {
            return (T)value;
        }
        return defaultValue;
    }

    public object GetValue(string key)
    {
        return GetValue(key, null);
    }

    public object GetValue(string key, object defaultValue)
    {
        object value;
        return Values.TryGetValue(key, out value) ? value : defaultValue;
    }

    public void SetValue(string key, object value)
    {
        object oldValue = GetValue(key);
        Values[key] = value;
        if (!Equals(oldValue, value) && ValueChanged != null)
        {
            ValueChanged(key, oldValue, value);
        }
    }

    // The buildings pass the difference of what they add, so each total stays equal to the sum
    // over the buildings.
    public void AddHappiness(int delta)
    {
        SetValue("Happiness", Happiness + delta);
    }

    public void AddPowerProduction(int delta)
    {
        SetValue("Power", Power + delta);
    }

    public void AddPowerConsumption(int delta)
    {
        SetValue("PowerConsumption", PowerConsumption + delta);
    }

    public void AddPowerNeeded(int delta)
    {
        SetValue("PowerNeeded", PowerNeeded + delta);
    }

    /// <summary>
    /// Recomputes the city totals from the buildings on the island: at start, and whenever a house
    /// or a commercial building changes what it gives. The employees are the people the jobs
    /// take: as many as there are, or as many as there are jobs.
    /// </summary>
    public void LoadValuesFromBuildings()
    {
        int happiness = 0;
        int power = 0;
        int powerConsumption = 0;
        int powerNeeded = 0;
        int housing = 0;
        int population = 0;
        int jobs = 0;
        List<CIGBuilding> buildings = PlacedBuildings();
        foreach (CIGBuilding building in buildings)
        {
            happiness += building.Happiness;
            powerConsumption += building.PowerConsumed;
            powerNeeded += building.PowerNeeded;
            if (building is CIGPowerBuilding)
            {
                power += ((CIGPowerBuilding)building).PowerProduction;
            }
            if (building is CIGResidentialBuilding)
            {
                housing += ((CIGResidentialBuilding)building).Housing;
                population += ((CIGResidentialBuilding)building).Population;
            }
            if (building is CIGCommercialBuilding)
            {
                jobs += ((CIGCommercialBuilding)building).MaxEmployees;
            }
        }
        SetValue("Happiness", happiness);
        SetValue("Power", power);
        SetValue("PowerConsumption", powerConsumption);
        SetValue("PowerNeeded", powerNeeded);
        SetValue("Housing", housing);
        SetValue("Population", population);
        SetValue("Jobs", jobs);
        SetValue("Employees", Math.Min(population, jobs));
    }

    /// <summary>
    /// What the commercial buildings earn in an hour, each its Profit every profitTime seconds.
    /// </summary>
    public Currencies CalculateProfitPerHour()
    {
        Currencies profit = Currencies.Zero;
        foreach (CIGBuilding building in PlacedBuildings())
        {
            CIGCommercialBuilding commercial = building as CIGCommercialBuilding;
            if (commercial != null && commercial.profitTime > 0)
            {
                profit += commercial.Profit * (3600m / commercial.profitTime);
            }
        }
        return profit;
    }

    /// <summary>
    /// Adds currencies the player earned in the game; XP can raise the level.
    /// </summary>
    public void EarnCurrencies(Currencies currencies)
    {
        SetValue("Balance", Balance + currencies);
        while (Balance.GetValue("XP") >= XPForLevel(Level + 1))
        {
            int level = Level + 1;
            SetValue("Level", level);
            OnLevelReached(level);
        }
    }

    /// <summary>
    /// Adds currencies the player got from outside the game, e.g. a purchase.
    /// </summary>
    public void GiveCurrencies(Currencies currencies)
    {
        EarnCurrencies(currencies);
    }

    /// <summary>
    /// Pays cost, with gold standing in for missing cash when enableGoldAsAlternativeForCash.
    /// Without enough funds the player is offered more (PopupManager.OpenYouNeedMore). The
    /// callback gets whether it was paid and what was spent.
    /// </summary>
    public bool SpendCurrencies(Currencies cost, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> callback)
    {
        Currencies missing = Balance.MissingCurrencies(cost);
        if (!missing.IsEmpty())
        {
            // The popup answers once the player has chosen what stands in for the missing
            // currencies (gold for cash), which is then spent in their place, or has given up.
            PopupManager.Instance.OpenYouNeedMore(missing, enableGoldAsAlternativeForCash, (bool paid, Currencies instead) =>
            {
                if (paid)
                {
                    SpendCurrencies(cost - missing + instead, false, callback);
                }
                else if (callback != null)
                {
                    callback(false, instead);
                }
            });
            return false;
        }
        SetValue("Balance", Balance - cost);
        if (callback != null)
        {
            callback(true, cost);
        }
        return true;
    }

    /// <summary>
    /// The XP it takes in all to reach level.
    /// </summary>
    private static decimal XPForLevel(int level)
    {
        CIGVariables variables = CIGVariables.Instance;
        double factor = variables != null ? variables.FactorForUpLevellingSpeed : 1d;
        return 50m * level * (level - 1) / (decimal)factor;
    }

    /// <summary>
    /// Pays the level's reward and shows it in the level-up popup.
    /// </summary>
    private void OnLevelReached(int level)
    {
        SetValue("Balance", Balance + LevelUpReward);
        PopupManager popupManager = PopupManager.Instance;
        if (popupManager != null)
        {
            popupManager.RequestPopup<LevelUpPopupState>(state => ((LevelUpPopupState)state).UpdateElements(level, LevelUpReward));
        }
    }

    /// <summary>
    /// The buildings on the island's grid.
    /// </summary>
    private static List<CIGBuilding> PlacedBuildings()
    {
        List<CIGBuilding> buildings = new List<CIGBuilding>();
        foreach (Building building in CIGGameStats.Instance.BuildingsBuilt)
        {
            if (building is CIGBuilding)
            {
                buildings.Add((CIGBuilding)building);
            }
        }
        return buildings;
    }
}
