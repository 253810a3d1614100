/*
 * Stores shared ad state that persists with the Forever lifecycle under the key "SharedAdState":
 * the paying-user and offerwall-sale flags plus ad settings copied from the server. On
 * construction it retries every half second until the web service is available. It then registers
 * PullAdSettings as the pull-completed handler and runs it once. PullAdSettings copies the
 * configured setting keys and sets IsPayingUser from the exact strings "true" or "false".
 * PullRequestIfAvailable forces a server pull, or retries every three seconds until it can. GetInt
 * and GetString read stored values with defaults.
 */
using UnityEngine;
using System;
using IXBERO.Storage;
using IXBERO.Security;
using IXBERO.Core;

namespace LanvoRix.Ads
{
    public sealed class SharedAdState : StatefulSingleton<SharedAdState>
    {
        private static IGameInterface _gameInterface;
        /// <summary>
        /// Looked up lazily and cached in a static field shared by all users of this class. If Find
        /// returns null, the lookup runs again on the next access.
        /// </summary>
        public static IGameInterface gameInterface {
            get {
                if (_gameInterface == null) {
                    _gameInterface = ServiceLocator.Find<IGameInterface>();
                }
                return _gameInterface;
            }
        }
        private const string IsPayingUserKey = "IsPayingUser";
        const string IsOfferwallSaleKey = "IsOfferwallSale";

        private const string UserIdKey = "UserId";

        //safe way to get is_paying_user from web
        const string IsPayingUserWebServiceKey = "is_paying_user";

        //timer in case web_service is not available at the time of calling
        private Timer _pullRequestTimer;
        private Timer _registerHandlerTimer;
        public bool fullScreenAdShowing;

        public SharedAdState()
        {
            RegisterPullRequestFinishedHandler();
        }

        public bool IsPayingUser
        {
            get
            {
                // Only a stored boolean true gives true. A missing key or a value of any other
                // type reads as false.
                return Equals(true, GetValue(IsPayingUserKey));
            }
            set
            {
                SetValue(IsPayingUserKey, value);
            }
        }

        public bool IsOfferwallSale {
            get {
                // Read the same way as IsPayingUser: only a stored boolean true counts.
                return Equals(true, GetValue(IsOfferwallSaleKey));
            }
            set {
                SetValue(IsOfferwallSaleKey, value);
            }
        }

        //this is safe as no-op if web service isn't available
        public void PullRequestIfAvailable()
        {
            // Once a pull is forced, any pending retry timer is cancelled and cleared, which stops
            // the three-second polling.
            if (gameInterface.IsWebServiceAvailable())
            {
                gameInterface.ForcePullRequest();

                //cancel if running
                if (_pullRequestTimer != null)
                {
                    _pullRequestTimer.Cancel();
                    _pullRequestTimer = null;
                }
            }
            else
            {
                PullRequestLater();
            }
        }

        public void PullRequestLater()
        {
            // The null check keeps only one retry timer. It first fires three seconds from now
            // with a three-second interval and calls PullRequestIfAvailable, which cancels it once
            // the service is up.
            if (_pullRequestTimer == null)
            {
                _pullRequestTimer = TimerManager.Instance.CreateClockTimer(
                    DateTime.UtcNow + TimeSpan.FromSeconds(3),
                    TimeSpan.FromSeconds(3),
                    PullRequestIfAvailable
                );
            }
        }

        /// <summary>
        /// Ints are returned as stored and strings are parsed, so "5" gives 5. "abc", or a value of
        /// another type such as a long, logs a warning and gives the default.
        /// </summary>
        public int GetInt(string key, int defaultValue)
        {
            object value = GetValue(key, defaultValue);
            if (object.ReferenceEquals(value, null))
            {
                return defaultValue;
            }
            if (value is int)
            {
                return (int)value;
            }
            if (value is string)
            {
                try { return int.Parse((string)value); }
                catch { }
            }
            Debug.LogWarning(string.Format("Unable to get int for key {0}, returning default {1}.", key, defaultValue));
            return defaultValue;
        }

        public string GetString(string key, string defaultValue)
        {
            // Any non-null stored value is turned into text with ToString, so a stored int 5 gives
            // "5".
            object value = GetValue(key, defaultValue);
            if (object.ReferenceEquals(value, null))
            {
                return defaultValue;
            }
            return value.ToString();
        } 

        /// <summary>
        /// Runs once at registration and again after each completed pull. Keys absent from the
        /// server response keep their previously stored values.
        /// </summary>
        private void PullAdSettings()
        {
            
            var settings = gameInterface.GetServerSettings();
            if (settings == null) {
                Debug.LogWarning("Server settings is null.");
                return;
            }

            foreach (var key in InterstitialSettings.Instance.WebserviceSettingKeys)
            {
                if (settings.ContainsKey(key))
                {
                    SetValue(key, settings[key]);
                }
            }

            // Values other than exactly "true" or "false", such as "TRUE" or "1", leave the stored
            // flag unchanged.
            if (settings.ContainsKey(IsPayingUserWebServiceKey))
            {
                //this is safe even if server returned null or something bad, because != 'true' = false.
                if (Equals("true", settings[IsPayingUserWebServiceKey]))
                {
                    IsPayingUser = true;
                }
                else if (Equals("false", settings[IsPayingUserWebServiceKey]))
                {
                    IsPayingUser = false;
                }
            }
        }

        /// <summary>
        /// Registers the handler and pulls immediately once the service is up, then cancels the
        /// retry timer. Otherwise it creates a single half-second timer that calls this method
        /// again.
        /// </summary>
        private void RegisterPullRequestFinishedHandler()
        {
            if (gameInterface.IsWebServiceAvailable())
            {
                gameInterface.RegisterPullRequestCompletedHandler(PullAdSettings);
                PullAdSettings();

                //cancel if running
                if (_registerHandlerTimer != null)
                {
                    _registerHandlerTimer.Cancel();
                    _registerHandlerTimer = null;
                }
            }
            else if (_registerHandlerTimer == null)
            {
                _registerHandlerTimer = TimerManager.Instance.CreateClockTimer(
                    DateTime.UtcNow + TimeSpan.FromSeconds(0.5),
                    TimeSpan.FromSeconds(0.5),
                    RegisterPullRequestFinishedHandler
                );
            }
        }

        protected override void OnNewGameState() { }
        protected override string GetStorageKey()
        {
            return "SharedAdState";
        }
        protected override StorageLifecycle GetLifecycle()
        {
            return StorageLifecycle.Forever;
        }
    }
}
