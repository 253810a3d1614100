using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using IXBERO.Cloud.Extensions;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Client of the game's web service (CIGGameConstants.ServerUrl + "/pull"). A pull request sends
/// the player's id and friend code (none yet: the service gives new ones) and gets back id, code,
/// the server settings (Properties) and the currencies waiting to be delivered; sale, multipliers,
/// badge and update come from settings. PullRequestCompleted is raised when one succeeds. Pulls
/// start with the service, repeat every PullInterval seconds, and after a failure (server away)
/// are retried every RetryInterval seconds while the game goes on.
/// </summary>
[PersistentManager]
public class CIGWebService : SingletonMonobehaviour<CIGWebService>
{
    private const float PullInterval = 300f;
    private const float RetryInterval = 30f;

    /// <summary>
    /// Settings the client reads itself: the sale's types (comma-separated) and its end (UTC
    /// seconds since 1970), the newest game version, the badge flag and the speed-up multipliers.
    /// </summary>
    private const string SaleKey = "sale";
    private const string SaleExpiryKey = "sale_expiry";
    private const string LatestVersionKey = "latest_version";
    private const string UseBadgeKey = "use_badge";
    private const string CashMultiplierKey = "upspeed_cost_cash_multiplier";
    private const string GoldMultiplierKey = "upspeed_cost_gold_multiplier";

    private bool _pullNow;

    /// <summary>
    /// Price multipliers the server sets; 1 until it says otherwise.
    /// </summary>
    public class WebMultipliers
    {
        public decimal UpspeedCostCashMultiplier = 1m;
        public decimal UpspeedCostGoldMultiplier = 1m;
    }

    private Action _pullRequestCompleted;
    private bool _pulled;

    /// <summary>
    /// Raised when a pull succeeds; a listener added after one has succeeded hears of it at once,
    /// so what the first pull brought reaches scripts that start later.
    /// </summary>
    public event Action PullRequestCompleted
    {
        add
        {
            _pullRequestCompleted += value;
            if (_pulled)
            {
                value();
            }
        }
        remove { _pullRequestCompleted -= value; }
    }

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
    /// Set by ReceivedEGLError until a pull has reported it.
    /// </summary>
    private bool _eglError;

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
    /// Currencies the server has handed over for the player, kept in the Player storage until the
    /// island delivers them and calls ClearUndelivered.
    /// </summary>
    public Currencies Undelivered
    {
        get { return Storage.Get(StorageLifecycle.Player).Root.Get("undelivered", null) as Currencies ?? new Currencies(); }
    }

    public void ClearUndelivered()
    {
        Storage.Get(StorageLifecycle.Player).Root.Remove("undelivered");
        Storage.SaveLifecycle(StorageLifecycle.Player, true);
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
        _pullNow = true;
    }

    /// <summary>
    /// Sends a friend or gift code; the reply text is an error word or the reward as a JSON
    /// dictionary of currencies (ParseCurrencies).
    /// </summary>
    public WWW RedeemCode(string code)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", UserId.ToString(CultureInfo.InvariantCulture));
        form.AddField("user_key", UserKey);
        form.AddField("code", code);
        return new WWW(CIGGameConstants.ServerUrl + "/redeem", form);
    }

    /// <summary>
    /// Called by ExceptionReporter when the crash-report endpoint answers with an EGL error.
    /// </summary>
    public void ReceivedEGLError()
    {
        // The next pull tells the server, which can answer with other settings.
        _eglError = true;
        ForcePullRequest();
    }

    /// <summary>
    /// The currencies in a reply that is a JSON dictionary of currency entries; empty when it
    /// is not one.
    /// </summary>
    public static Currencies ParseCurrencies(string json)
    {
        Currencies currencies = new Currencies();
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (document.RootElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (JsonProperty entry in document.RootElement.EnumerateObject())
                    {
                        decimal value;
                        if (entry.Value.ValueKind == JsonValueKind.Number && entry.Value.TryGetDecimal(out value))
                        {
                            currencies += new Currencies(entry.Name, value);
                        }
                    }
                }
            }
        }
        catch (JsonException)
        {
        }
        return currencies;
    }

    private void Start()
    {
        StartCoroutine(PullLoop());
    }

    /// <summary>
    /// Pulls, then waits the interval (shorter after a failure) unless a pull is forced; a pull
    /// forced while one is under way is answered by that one.
    /// </summary>
    private IEnumerator PullLoop()
    {
        while (true)
        {
            WWWForm form = new WWWForm();
            form.AddField("user_id", UserId.ToString(CultureInfo.InvariantCulture));
            form.AddField("user_key", UserKey);
            bool eglError = _eglError;
            if (eglError)
            {
                form.AddField("egl_error", "true");
            }
            WWW request = new WWW(CIGGameConstants.ServerUrl + "/pull", form);
            yield return request;
            _pullNow = false;

            bool succeeded = request.error == null && ReadPull(request.text);
            _eglError &= !(succeeded && eglError);
            if (succeeded)
            {
                _pulled = true;
                if (_pullRequestCompleted != null)
                {
                    _pullRequestCompleted();
                }
            }
            else
            {
                Debug.LogWarning("CIGWebService: pull request failed (" + (request.error ?? "unreadable reply") + "), retrying in " + RetryInterval + " s.");
            }

            float waited = 0f;
            float interval = succeeded ? PullInterval : RetryInterval;
            while (waited < interval && !_pullNow)
            {
                yield return null;
                waited += Time.unscaledDeltaTime;
            }
        }
    }

    /// <summary>
    /// Takes in a pull reply {"user_id", "user_key", "properties": {name: text},
    /// "undelivered": {currency: amount}}; false when it is not one.
    /// </summary>
    private bool ReadPull(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement reply = document.RootElement;
                Dictionary<string, object> player = Storage.Get(StorageLifecycle.Player).Root;
                player["userId"] = reply.GetProperty("user_id").GetInt64();
                player["userKey"] = reply.GetProperty("user_key").GetString();
                player["undelivered"] = Undelivered + ParseCurrencies(reply.GetProperty("undelivered").GetRawText());
                Storage.SaveLifecycle(StorageLifecycle.Player, true);

                Dictionary<string, string> properties = new Dictionary<string, string>();
                foreach (JsonProperty property in reply.GetProperty("properties").EnumerateObject())
                {
                    properties[property.Name] = property.Value.GetString();
                }
                Properties = properties;
            }
        }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
        {
            return false;
        }

        Sale = GetApiProperty(SaleKey) ?? string.Empty;
        SaleExpiry = DateTime.UnixEpoch.AddSeconds(Properties.GetLong(SaleExpiryKey, 0));
        string latest = GetApiProperty(LatestVersionKey);
        Version latestVersion;
        UpdateAvailable = Version.TryParse(latest, out latestVersion) && latestVersion > new Version(GameVersion.Version);
        UseBadge = GetApiProperty(UseBadgeKey) == "true";
        Multipliers = new WebMultipliers
        {
            UpspeedCostCashMultiplier = Multiplier(CashMultiplierKey),
            UpspeedCostGoldMultiplier = Multiplier(GoldMultiplierKey)
        };
        return true;
    }

    private decimal Multiplier(string key)
    {
        decimal value;
        return decimal.TryParse(GetApiProperty(key), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 1m;
    }
}
