using System;
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Client of the game's web service. A pull request fetches the player's id and friend code,
/// the server settings, the current sale, multipliers and currencies waiting to be delivered;
/// PullRequestCompleted is raised when one finishes.
/// </summary>
public class CIGWebService : SingletonMonobehaviour<CIGWebService>
{
    /// <summary>
    /// Price multipliers the server sets; 1 until it says otherwise.
    /// </summary>
    public class WebMultipliers
    {
        public decimal UpspeedCostCashMultiplier = 1m;
        public decimal UpspeedCostGoldMultiplier = 1m;
    }

    public event Action PullRequestCompleted;

    /// <summary>
    /// The player's id, -1 until the server has given one. Id and friend code are kept in the
    /// Player storage, where GameInterface reads them while the service is away.
    /// </summary>
    public long UserId
    {
        get { return Storage.Get(StorageLifecycle.Player).Root.GetLong("userId", -1); }
    }

    /// <summary>
    /// The player's friend code; empty until the server has given one.
    /// </summary>
    public string UserKey
    {
        get { return Storage.Get(StorageLifecycle.Player).Root.GetString("userKey", string.Empty); }
    }

    /// <summary>
    /// The server settings of the last pull request.
    /// </summary>
    public Dictionary<string, string> Properties { get; private set; } = new Dictionary<string, string>();

    public WebMultipliers Multipliers { get; private set; } = new WebMultipliers();

    /// <summary>
    /// The sale the server runs ("" for none) and when it ends.
    /// </summary>
    public string Sale { get; private set; } = string.Empty;

    public DateTime SaleExpiry { get; private set; }

    /// <summary>
    /// True when the server knows a newer version of the game.
    /// </summary>
    public bool UpdateAvailable { get; private set; }

    public bool UseBadge { get; private set; }

    /// <summary>
    /// Currencies the server holds for the player; the island delivers them, then calls
    /// ClearUndelivered.
    /// </summary>
    public Currencies Undelivered { get; private set; } = new Currencies();

    public void ClearUndelivered()
    {
        Undelivered = new Currencies();
    }

    /// <summary>
    /// A server setting by name, or null when the server sent none.
    /// </summary>
    public string GetApiProperty(string key)
    {
        string value;
        return Properties.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// Starts a pull request now instead of waiting for the next one.
    /// </summary>
    public void ForcePullRequest()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Sends a friend or gift code; the reply text is an error word or the reward as a JSON
    /// dictionary of currencies (ParseCurrencies).
    /// </summary>
    public WWW RedeemCode(string code)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Called by ExceptionReporter when the crash-report endpoint answers with an EGL error.
    /// </summary>
    public void ReceivedEGLError()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The currencies in a reply that is a JSON dictionary of currency entries; empty when it
    /// is not one.
    /// </summary>
    public static Currencies ParseCurrencies(string json)
    {
        throw new NotImplementedException();
    }
}
