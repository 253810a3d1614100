using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;

/// <summary>
/// The player's economy, level and city totals, and a store of named values. Everything is kept
/// in the "GameState" dictionary of the Game storage (CIGFirst migrates keys in the same place);
/// each value is stored under the name of its property, which is also the key ValueChanged
/// reports.
/// </summary>
public class CIGGameState : SingletonMonobehaviour<CIGGameState>
{
    private const string StorageKey = "GameState";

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
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// How far the XP has come from this level towards the next, from 0 to 1.
    /// </summary>
    public float LevelProgress
    {
        get { throw new NotImplementedException(); }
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

    public long MinutesPlayedInThisSession
    {
        get { throw new NotImplementedException(); }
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
    /// Recomputes the city totals from the buildings on the island (at start).
    /// </summary>
    public void LoadValuesFromBuildings()
    {
        throw new NotImplementedException();
    }

    public Currencies CalculateProfitPerHour()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Adds currencies the player earned in the game; XP can raise the level.
    /// </summary>
    public void EarnCurrencies(Currencies currencies)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Adds currencies the player got from outside the game, e.g. a purchase.
    /// </summary>
    public void GiveCurrencies(Currencies currencies)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Pays cost, with gold standing in for missing cash when enableGoldAsAlternativeForCash.
    /// Without enough funds the player is offered more (PopupManager.OpenYouNeedMore). The
    /// callback gets whether it was paid and what was spent.
    /// </summary>
    public bool SpendCurrencies(Currencies cost, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> callback)
    {
        throw new NotImplementedException();
    }
}
