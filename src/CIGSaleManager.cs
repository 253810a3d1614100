/*
 * Works out which sale is active by merging two parts. One is a private sale that the manager
 * starts itself from stored level, playtime and timestamp counters. The other is a sale reported
 * by the web service after each pull. Awake restores both parts from game-lifecycle storage,
 * dropping any whose expiry has passed, and combines them into currentSale. Start re-checks for a
 * private sale now, every 60 seconds and on level changes, and Update rebuilds the combined sale
 * when its expiry passes. Update, CheckPrivateSale and PullRequestCompleted each raise SaleChanged
 * with the old and new sale after rebuilding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public sealed class CIGSaleManager : SingletonMonobehaviour<CIGSaleManager>
{

    #region public delegates -
    public delegate void SaleChangedHandler(Sale oldSale, Sale newSale);
    #endregion


    #region Public subclasses
    /// <summary>
    /// A list of sale type tokens plus a UTC expiry, with the flags worked out once in the
    /// constructor and never changed afterwards.
    /// </summary>
    public class Sale
    {
        public const string PrivateSaleType = "private";
        public const string CashSaleType = "cash";
        public const string GoldSaleType = "gold";
        public const string OfferwallSaleType = "offerwall";
        public const string ExpansionsSaleType = "expansions";
        public const string ItemSalePrefix = "unit.";

        private string[] saleTypes;
        private DateTime expiration;

        private bool privateSale;
        private bool cash;
        private bool gold;
        private bool offerwall;
        private bool expansions;
        private bool items;

        /// <summary>
        /// An empty sale never expires, because it uses DateTime.MaxValue, and every flag stays
        /// false.
        /// </summary>
        public Sale() : this(DateTime.MaxValue, new string[0]) { }

        public Sale(params string[] saleTypes) : this(DateTime.MaxValue, saleTypes) { }

        /// <summary>
        /// Tokens may be passed one by one or joined with commas, so ("cash,gold", null, "unit.x")
        /// becomes ["cash","gold","unit.x"].
        /// </summary>
        public Sale(DateTime expiration, params string[] saleTypes)
        {
            this.expiration = expiration;
            // Split the list at any commas, then build up the final list of sales
            if (saleTypes == null || saleTypes.Length == 0)
                this.saleTypes = new string[0];
            else
            {
                var list = new List<string>();
                foreach (var t in saleTypes)
                {
                    // Null entries are skipped. Empty pieces such as those from "cash,,gold" are
                    // kept but match no type.
                    if (t != null)
                        list.AddRange(t.Split(','));
                }
                this.saleTypes = list.ToArray();
            }

            // Set defaults
            privateSale = false;
            cash = false;
            gold = false;
            offerwall = false;
            expansions = false;
            items = false;
            // Comparisons are exact and case-sensitive, and a "private" token also turns on cash
            // and gold.
            foreach (var saleType in this.saleTypes)
            {
                if (saleType.Equals(PrivateSaleType))
                {
                    privateSale = true;
                    cash = true;
                    gold = true;
                }
                else if (saleType.Equals(CashSaleType))
                    cash = true;
                else if (saleType.Equals(GoldSaleType))
                    gold = true;
                else if (saleType.Equals(OfferwallSaleType))
                    offerwall = true;
                else if (saleType.Equals(ExpansionsSaleType))
                    expansions = true;
                else if (saleType.StartsWith(ItemSalePrefix))
                    items = true;
            }
        }


        public DateTime Expiration
        {
            get { return expiration; }
        }

        public bool Private
        {
            get { return privateSale; }
        }

        public bool Cash
        {
            get { return cash; }
        }

        public bool Gold
        {
            get { return gold; }
        }

        public bool Offerwall
        {
            get { return offerwall; }
        }

        public bool Expansions
        {
            get { return expansions; }
        }

        public bool Items
        {
            get { return items; }
        }

        /// <summary>
        /// Items is left out, so a sale made only of "unit." tokens reports no sale.
        /// </summary>
        public bool HasSale
        {
            get { return Private || Cash || Gold || Offerwall || Expansions; }
        }

        /// <summary>
        /// Only the other sale is checked for emptiness. If it has no tokens, this sale is returned
        /// unchanged with its own expiry. Otherwise the tokens are joined, duplicates kept, and the
        /// earlier expiry wins. For example, a private sale ending in 2 hours combined with a
        /// webservice sale ending in 36 hours gives a sale with both tokens ending in 2 hours.
        /// </summary>
        public Sale Combine(Sale other)
        {
            if (other.saleTypes == null || other.saleTypes.Length == 0)
                return this;

            var newSale = new string[this.saleTypes.Length + other.saleTypes.Length];
            Array.Copy(this.saleTypes, 0, newSale, 0, this.saleTypes.Length);
            Array.Copy(other.saleTypes, 0, newSale, this.saleTypes.Length, other.saleTypes.Length);
            return new Sale(this.expiration.Ticks < other.expiration.Ticks ? this.expiration : other.expiration, newSale);
        }

        /// <summary>
        /// The time left is measured against UtcNow at the moment of the call.
        /// </summary>
        public override string ToString()
        {
            string sales = string.Empty;
            foreach (var t in this.saleTypes)
            {
                if (sales.Length > 0)
                    sales += ",";

                sales += t;
            }
            return string.Format("[Sale: {0} (Expires in: {1})]",
                sales.Length == 0 ? "empty" : sales,
                expiration == DateTime.MaxValue ? "never" : (expiration.Subtract(DateTime.UtcNow).TotalSeconds).TimeLeftString());
        }

    }
    #endregion

    #region Public events -
    /// <summary>
    /// Called when the active sale changes
    /// </summary>
    public event SaleChangedHandler SaleChanged;
    #endregion

    #region Private variables -
    private const string PrivateSaleExpirationKey = "PrivateSaleExpiration";
    private const string PrivateSaleLevelKey = "PrivateSaleLevel";
    private const string PrivateSalePlayTimeKey = "PrivateSalePlayTime";
    private const string PrivateSaleLongAmountKey = "PrivateSaleLongAmount";
    private const string PrivateSaleTimestampKey = "PrivateSaleTimestamp";
    private const string WebserviceSaleExpirationKey = "WebserviceSaleExpiration";
    private const string WebserviceSaletypeKey = "WebserviceSaletype";
    /// <summary>
    /// Persisted dictionary under "SaleManager". Expiries and timestamps are stored as long ticks
    /// and level counters as int, and the casts below rely on those types.
    /// </summary>
    private Dictionary<string, object> state;
    private Sale webserviceSale;
    private Sale currentPrivateSale;
    private Sale currentSale;
    #endregion

    #region Awake Start Update -
    protected override void Awake()
    {
        base.Awake();

        // Get our state
        state = IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Game).GetDictionary("SaleManager");

        // Load the webservice sale (if expired, reset it to null)
        object expiration;
        object type;
        // The expiry test short-circuits, so the type is read only for an unexpired entry, and
        // both keys must exist.
        if (state.TryGetValue(WebserviceSaleExpirationKey, out expiration) && (long)expiration > DateTime.UtcNow.Ticks &&
            state.TryGetValue(WebserviceSaletypeKey, out type))
        {
            webserviceSale = new Sale(new DateTime((long)expiration, DateTimeKind.Utc), (string)type);
        }
        else
        {
            webserviceSale = new Sale();
        }

        // Load the private code sale (if expired, reset it to null)
        object privateSaleExpiry;
        // Only the expiry of the private sale is stored; its type is always rebuilt as "private".
        if (state.TryGetValue(PrivateSaleExpirationKey, out privateSaleExpiry) && (long)privateSaleExpiry > DateTime.UtcNow.Ticks)
        {
            currentPrivateSale = new Sale(new DateTime((long)privateSaleExpiry, DateTimeKind.Utc), Sale.PrivateSaleType);
        }
        else
        {
            currentPrivateSale = new Sale();
        }


        // Combine them
        currentSale = currentPrivateSale.Combine(webserviceSale);

    }

    /// <summary>
    /// CheckPrivateSale relies on Awake having already loaded state and currentPrivateSale.
    /// </summary>
    void Start()
    {
        CIGWebService.Instance.PullRequestCompleted += PullRequestCompleted;

        // Check now, then every 60 seconds
        CheckPrivateSale();
        StartCoroutine(CheckPrivateSaleRoutine());
        IsometricIsland.Current(this).gameState.ValueChanged += GameStateValueChanged;
    }

    void OnDestroy()
    {
        if (CIGWebService.IsAvailable)
        {
            CIGWebService.Instance.PullRequestCompleted -= PullRequestCompleted;
        }
    }
    #endregion


    /// <summary>
    /// Gets the current sale.  The sale state is chceked in the Update method
    /// </summary>
    /// <value>The current sale.</value>
    public Sale CurrentSale
    {
        get { return currentSale; }
        // Setting the value here raises no SaleChanged, and Update rebuilds currentSale from the
        // two parts once its expiry passes.
        set { currentSale = value; }
    }

    /// <summary>
    /// A level-up can start a private sale at once instead of waiting for the next 60-second tick.
    /// </summary>
    private void GameStateValueChanged(string key, object oldValue, object newValue)
    {
        if (key.Equals("Level"))
            CheckPrivateSale();
    }

    /// <summary>
    /// The first wait comes before the first check because Start has already checked once.
    /// </summary>
    private IEnumerator CheckPrivateSaleRoutine()
    {
        while (true)
        {
            yield return new UnityEngine.WaitForSeconds(60f);

            CheckPrivateSale();
        }
    }

    void Update()
    {
        // Check if the current sale has expired
        var now = DateTime.UtcNow;
        // An empty sale expires at DateTime.MaxValue, so this branch needs some real expiry to
        // pass. Each part is tested separately so an unexpired part survives into the rebuilt
        // sale.
        if (currentSale != null && now.Ticks >= currentSale.Expiration.Ticks)
        {
            // Expire old sales

            if (now.Ticks >= currentPrivateSale.Expiration.Ticks)
            {
                currentPrivateSale = new Sale();
                // Removing the stored expiry keeps Awake from restoring the private sale. The
                // stored webservice entries stay, but Awake drops them by their expiry.
                state.Remove(PrivateSaleExpirationKey);
            }
            if (now.Ticks >= webserviceSale.Expiration.Ticks)
            {
                webserviceSale = new Sale();
            }


            // Update the sale
            var oldSale = currentSale;
            currentSale = currentPrivateSale.Combine(webserviceSale);
            // This fires on every expiry even when the resulting flags are the same as before.
            OnSaleChanged(oldSale, currentSale);

        }
    }

    /// <summary>
    /// The first private sale needs no earlier timestamp, a finished tutorial, level 12 or higher
    /// and longAmount 0, and it lasts 36 hours. Later sales need longAmount above 0, at least 3
    /// days since the last start, level 12 or higher, and at least 2 levels and 60 played minutes
    /// gained since the last start; these last 2 hours. For example, a sale last started at level
    /// 13 with 500 minutes played allows a new one three days later at level 15 with 560 minutes.
    /// </summary>
    private void CheckPrivateSale()
    {
        // Don't start a sale if we are already in a private sale
        if (currentPrivateSale.Private)
            return;

        var gameState = IsometricIsland.Current(this).gameState;
        var currentLevel = gameState.Level;

        var currentPlayTime = gameState.TotalMinutesPlayed;

        // Missing keys count as zero, or as MinValue for the timestamp, which is what marks the
        // first sale as available.
        int level = 0;
        if (state.ContainsKey(PrivateSaleLevelKey))
            level = (int)state[PrivateSaleLevelKey];

        long playtime = 0;
        if (state.ContainsKey(PrivateSalePlayTimeKey))
            playtime = (long)state[PrivateSalePlayTimeKey];

        int longAmount = 0;
        if (state.ContainsKey(PrivateSaleLongAmountKey))
            longAmount = (int)state[PrivateSaleLongAmountKey];

        DateTime lastSale = DateTime.MinValue;
        if (state.ContainsKey(PrivateSaleTimestampKey))
            lastSale = new DateTime((long)state[PrivateSaleTimestampKey], DateTimeKind.Utc);

        // Check if tutorial is finished
        var tutorial = IsometricIsland.Current(this).GetComponent<CIGTutorialManager>();

        var now = DateTime.UtcNow;

        // Start the long sale if the tutorial is finished
        bool canDoFirst = lastSale == DateTime.MinValue && tutorial.IsFinished && currentLevel >= 12 && longAmount == 0;
        // longAmount only ever goes from 0 to 1 in the first branch, so later sales depend on that
        // single increment.
        if (canDoFirst || (longAmount > 0 && // Only start new long sales if there is at least one long one
            now.Subtract(lastSale).TotalDays >= 3 && // Never less than 3 days between long sales
            currentLevel >= 12 && currentLevel - level >= 2 && // Only start a new long sale at 12 if the player has leveled up at least 2
            currentPlayTime - playtime >= 60)) // and has played at least one hour
        {

            // These snapshots make the next sale's level and playtime gaps count from this start.
            state[PrivateSaleLevelKey] = currentLevel;
            state[PrivateSalePlayTimeKey] = currentPlayTime;
            if (canDoFirst)
            {
                longAmount += 1;
                state[PrivateSaleLongAmountKey] = longAmount;
            }

            state[PrivateSaleTimestampKey] = now.Ticks;
            int hours = canDoFirst ? 36 : 2;
            var expiration = now.AddHours(hours);
            // The expiry is persisted so Awake can restore an unfinished private sale after a
            // restart.
            state[PrivateSaleExpirationKey] = (expiration.Ticks);

            currentPrivateSale = new Sale(expiration, Sale.PrivateSaleType);

            Debug.Log("Started a private sale! Ending in: " + (expiration.Subtract(now).TotalSeconds).TimeLeftString());


            var oldSale = currentSale;
            currentSale = currentPrivateSale.Combine(webserviceSale);
            OnSaleChanged(oldSale, currentSale);
        }
    }

    /// <summary>
    /// Each completed pull overwrites the stored webservice sale and expiry with whatever the
    /// service currently reports. Here the webservice tokens come first in the combine, and if the
    /// private part is empty the webservice sale is used as it is.
    /// </summary>
    private void PullRequestCompleted()
    {
        Debug.Log("Received PullRequestCompleted event");
        var webService = CIGWebService.Instance;
        {
            var sale = webService.Sale;
            var expiry = webService.SaleExpiry;

            state[WebserviceSaletypeKey] = sale;
            state[WebserviceSaleExpirationKey] = (expiry.Ticks);

            webserviceSale = new Sale(expiry, sale);

            var oldSale = currentSale;
            currentSale = webserviceSale.Combine(currentPrivateSale);
            OnSaleChanged(oldSale, currentSale);
        }
    }

    /// <summary>
    /// The null check skips the call when nothing is subscribed. Handlers run at once, inside the
    /// method that changed the sale.
    /// </summary>
    void OnSaleChanged(Sale oldSale, Sale newSale)
    {
        if (SaleChanged != null)
            SaleChanged(oldSale, newSale);
    }
}
