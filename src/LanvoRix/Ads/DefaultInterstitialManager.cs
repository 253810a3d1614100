using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Shows an interstitial from the game's providers on the loading screen and on level-ups
    /// when CanShowInterstitial allows it, and remembers when the ad info popup was last shown.
    /// A trigger that cannot be served at once (not allowed yet, no ad loaded) waits, checked
    /// every half second, until it can; a newer trigger replaces it.
    /// </summary>
    public class DefaultInterstitialManager<T> : Singleton<T>, IInterstitialManager where T : class, new()
    {
        private const string LastInfoPopupDateKey = "LastInfoPopupDate";
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(0.5);

        private List<IInterstitialProvider> _providers;
        private InterstitialType? _pending;
        private InterstitialType _showing;
        private Timer _retryTimer;

        public virtual void OnInterstitialWillAppear(IInterstitialProvider provider)
        {
            Singleton<SharedAdState>.Instance.fullScreenAdShowing = true;
            if (provider.RequireOverlayForInterstitial(_showing))
            {
                SharedAdState.gameInterface.ShowFullscreenOverlay();
            }
            SharedAdState.gameInterface.MuteAudio();
        }

        public virtual void OnInterstitialDidDisappear(IInterstitialProvider provider)
        {
            Singleton<SharedAdState>.Instance.fullScreenAdShowing = false;
            if (provider.RequireOverlayForInterstitial(_showing))
            {
                SharedAdState.gameInterface.HideFullscreenOverlay();
            }
            SharedAdState.gameInterface.RestoreAudio();
            if (provider.PullRequestAfterInterstitial(_showing))
            {
                Singleton<SharedAdState>.Instance.PullRequestIfAvailable();
            }
        }

        public void OnLoadingScreen()
        {
            Request(InterstitialType.LoadingScreen);
        }

        public void OnLevelUp(int level)
        {
            Request(InterstitialType.LevelUp);
        }

        /// <summary>
        /// UTC; DateTime.MinValue while the ad info popup has never been shown.
        /// </summary>
        public DateTime GetLastInfoPopupDate()
        {
            object ticks;
            if (State.TryGetValue(LastInfoPopupDateKey, out ticks) && ticks is long)
            {
                return new DateTime((long)ticks, DateTimeKind.Utc);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Not while another full-screen ad is showing.
        /// </summary>
        protected virtual bool CanShowInterstitial()
        {
            return !Singleton<SharedAdState>.Instance.fullScreenAdShowing;
        }

        private void Request(InterstitialType type)
        {
            _pending = type;
            foreach (IInterstitialProvider provider in Providers)
            {
                if (provider.AvailableForInterstitialType(type))
                {
                    provider.PreloadInterstitial(type);
                }
            }
            if (_retryTimer != null)
            {
                _retryTimer.Cancel();
                _retryTimer = null;
            }
            if (!TryShowPending())
            {
                _retryTimer = TimerManager.Instance.CreateClockTimer(DateTimeKind.Utc, RetryInterval, () => TryShowPending());
            }
        }

        /// <summary>
        /// Shows the waiting interstitial through the first provider that has one ready. Before
        /// the first one the game may show its ad info popup; if that opens a popup, the
        /// interstitial waits until it is closed. True once nothing waits any more.
        /// </summary>
        private bool TryShowPending()
        {
            if (_pending.HasValue && CanShowInterstitial())
            {
                InterstitialType type = _pending.Value;
                IInterstitialProvider provider = Providers.Find(p => p.AvailableForInterstitialType(type) && p.IsInterstitialReady(type));
                if (provider == null)
                {
                    return false;
                }
                if (GetLastInfoPopupDate() == DateTime.MinValue && SharedAdState.gameInterface.ShowAdInfoPopup())
                {
                    State[LastInfoPopupDateKey] = DateTime.UtcNow.Ticks;
                    if (!CanShowInterstitial())
                    {
                        return false;
                    }
                }
                _pending = null;
                _showing = type;
                provider.ShowInterstitial(type);
            }
            if (!_pending.HasValue && _retryTimer != null)
            {
                _retryTimer.Cancel();
                _retryTimer = null;
            }
            return !_pending.HasValue;
        }

        /// <summary>
        /// The game's interstitial providers, told on first use to report to this manager.
        /// </summary>
        private List<IInterstitialProvider> Providers
        {
            get
            {
                if (_providers == null)
                {
                    _providers = new List<IInterstitialProvider>();
                    foreach (IInterstitialProvider provider in SharedAdState.gameInterface.GetProviders<IInterstitialProvider>())
                    {
                        if (provider != null)
                        {
                            provider.SetInterstitialManager(this);
                            _providers.Add(provider);
                        }
                    }
                }
                return _providers;
            }
        }

        private Dictionary<string, object> State
        {
            get { return Storage.Get(StorageLifecycle.Forever).GetDictionary(typeof(T).Name); }
        }
    }
}
