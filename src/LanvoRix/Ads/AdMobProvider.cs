/*
 * Serves interstitial ads through Google Mobile Ads, holding at most one InterstitialAd at a time.
 * The constructor starts the SDK, builds one child-directed AdRequest for reuse and begins the
 * first load. After an ad closes, it is destroyed and a new one loaded at once. After a load
 * failure, the ad is destroyed and a retry time one minute ahead is stored. No timer drives that
 * retry: polling IsReady with no ad after that time starts the next load. SetInterstitialManager
 * must be called before an ad is shown, because both ShowInterstitial and OnAdClosed call the
 * manager with no null check.
 */
using IXBERO.Core;
using System;
using UnityEngine;
using GoogleMobileAds.Api;

namespace LanvoRix.Ads
{
    public sealed class AdMobProvider : StatefulAdSingleton<AdMobProvider>, IInterstitialProvider
    {
        /// <summary>
        /// The retry delay, added to UtcNow after a failed load or an early preload. It only takes
        /// effect when IsReady is polled after it has passed.
        /// </summary>
        private static readonly TimeSpan TimeBetweenAdLoadAttempts = new TimeSpan(0, 0, 60); // 1 minute

        private const string AndroidTestAdId = "ca-app-pub-3940256099942544/1033173712";
        private const string AndroidAppId = "YOUR_ANDROID_ADMOB_APP_ID";
        private const string AndroidNonPayerAdId = "YOUR_ANDROID_ADMOB_NON_PAYER_AD_UNIT_ID";
        private const string AndroidPayerAdId = "YOUR_ANDROID_ADMOB_PAYER_AD_UNIT_ID";
        private const string iOSTestAdId = "ca-app-pub-3940256099942544/4411468910";
        private const string iOSAppId = "YOUR_IOS_ADMOB_APP_ID";
        private const string iOSNonPayerAdId = "YOUR_IOS_ADMOB_NON_PAYER_AD_UNIT_ID";
        private const string iOSPayerAdId = "YOUR_IOS_ADMOB_PAYER_AD_UNIT_ID";

        /// <summary>
        /// The manager is told when an ad appears and disappears. Passing null to
        /// SetInterstitialManager stores an IgnoringInterstitialManager here instead.
        /// </summary>
        private IInterstitialManager _interstitialManager;
        /// <summary>
        /// Null means no ad object exists. LoadAd creates one only in that state, and DestroyAd and
        /// failed loads set it back to null.
        /// </summary>
        private InterstitialAd _interstitialAd;
        private AdRequest _defaultAdRequest;

        /// <summary>
        /// Becomes true only once both SDK initialization and request building succeed. While
        /// false, IsReady reports false and PreloadInterstitial does not load.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// Blocks a second Show while one ad is on screen. It is cleared when the ad closes or when
        /// Show throws.
        /// </summary>
        private bool _isShowingAd;

        /// <summary>
        /// Null means no retry is pending. Otherwise IsReady reloads once UtcNow reaches this
        /// value.
        /// </summary>
        private DateTime? _nextAdLoadTimestamp;

        public AdMobProvider()
        {
            _isShowingAd = false;
            _inited = false;
            // If Initialize or Build throws, _inited stays false and no ad is requested, so this
            // provider never reports ready.
            try
            {
                MobileAds.Initialize(AppId);
                _defaultAdRequest = new AdRequest.Builder()
                    .TagForChildDirectedTreatment(TagForChildDirectedTreatmentEnabled)
                    .Build();
                _inited = true;
                LoadAd();
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[AdMobProvider] Failed to Initialize AdMob. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The InterstitialType argument is ignored here and in the other interface methods, so
        /// every type is served by the same single ad.
        /// </summary>
        public bool AvailableForInterstitialType(InterstitialType type)
        {
            return true;
        }

        public bool IsInterstitialReady(InterstitialType type)
        {
            return IsReady;
        }

        public void PreloadInterstitial(InterstitialType type)
        {
            // LoadAd does nothing while an ad object already exists, so preloading never replaces
            // an ad that is loaded or still loading.
            if (_inited)
            {
                LoadAd();
            }
            else
            {
                _nextAdLoadTimestamp = DateTime.UtcNow.Add(TimeBetweenAdLoadAttempts);
            }
        }

        public void ShowInterstitial(InterstitialType type)
        {
            // Shows only a loaded ad while none is on screen. The manager is told before Show, and
            // OnAdClosed sends the matching disappear call.
            if (IsReady && !_isShowingAd)
            {
                _isShowingAd = true;
                _interstitialManager.OnInterstitialWillAppear(this);
                SharedAdState.gameInterface.TrackScreenView("AdMob Interstitial");
                try
                {
                    _interstitialAd.Show();
                }
                catch (Exception ex)
                {
                    _isShowingAd = false;
                    Debug.LogErrorFormat("[AdMobProvider] InterstitialAd.Show() failed. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
                }
            }
        }

        public bool PullRequestAfterInterstitial(InterstitialType type)
        {
            return false;
        }

        public bool RequireOverlayForInterstitial(InterstitialType type)
        {
            return false;
        }

        public void SetInterstitialManager(IInterstitialManager manager)
        {
            // Substituting a do-nothing manager for null lets the rest of the class call the
            // manager without checking for null.
            _interstitialManager = manager ?? new IgnoringInterstitialManager();
        }

        /// <summary>
        /// Creates the ad with the unit id chosen at this moment and attaches the close and failure
        /// handlers before sending the request. If LoadAd throws, the handlers are detached and the
        /// field cleared, so the next call starts from scratch.
        /// </summary>
        private void LoadAd()
        {
            if (_interstitialAd == null)
            {
                try
                {
                    _interstitialAd = new InterstitialAd(AdId);
                }
                catch (Exception ex)
                {
                    _interstitialAd = null;
                    Debug.LogErrorFormat("[AdMobProvider] Failed to instantiate InterstitialAd. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
                }
                if (_interstitialAd != null)
                {
                    _interstitialAd.OnAdClosed += OnAdClosed;
                    _interstitialAd.OnAdFailedToLoad += OnAdFailedToLoad;
                    try
                    {
                        _interstitialAd.LoadAd(_defaultAdRequest);
                    }
                    catch (Exception ex)
                    {
                        _interstitialAd.OnAdClosed -= OnAdClosed;
                        _interstitialAd.OnAdFailedToLoad -= OnAdFailedToLoad;
                        _interstitialAd = null;
                        Debug.LogErrorFormat("[AdMobProvider] InterstitalAd.LoadAd() failed. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are detached first so the released object no longer calls back. The field is
        /// cleared even when Destroy throws, which lets LoadAd create a fresh ad.
        /// </summary>
        private void DestroyAd()
        {
            if (_interstitialAd != null)
            {
                _interstitialAd.OnAdClosed -= OnAdClosed;
                _interstitialAd.OnAdFailedToLoad -= OnAdFailedToLoad;
                try
                {
                    _interstitialAd.Destroy();
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("[AdMobProvider] Failed to Destroy InterstitialAd. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
                }
                _interstitialAd = null;
            }
        }

        /// <summary>
        /// For example, a failure at 12:00:00 UTC stores 12:01:00. The first IsReady call at or
        /// after that time clears the value and loads again.
        /// </summary>
        private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs adFailedToLoadEventArgs)
        {
            DestroyAd();
            _nextAdLoadTimestamp = DateTime.UtcNow.Add(TimeBetweenAdLoadAttempts);
            Debug.LogWarningFormat("[AdMobProvider] Ad Failed To Load. Next Load Attempt @ {0}", _nextAdLoadTimestamp.Value.ToString());
        }

        /// <summary>
        /// The flag is cleared and the manager told before the used ad is released. A new load then
        /// starts, so the next interstitial can be ready.
        /// </summary>
        private void OnAdClosed(object sender, EventArgs args)
        {
            _isShowingAd = false;
            _interstitialManager.OnInterstitialDidDisappear(this);
            DestroyAd();
            LoadAd();
        }

        private string AppId
        {
            get
            {
                return AndroidAppId;
            }
        }

        /// <summary>
        /// Read each time an ad object is created, so a change to SharedAdState.IsPayingUser
        /// applies from the next created ad, choosing the payer or non-payer unit.
        /// </summary>
        private string AdId
        {
            get
            {
                if (Singleton<SharedAdState>.Instance.IsPayingUser)
                {
                    return AndroidPayerAdId;
                }
                else
                {
                    return AndroidNonPayerAdId;
                }
            }
        }

        private string TestAdId
        {
            get
            {
                return "ca-app-pub-3940256099942544/1033173712";
            }
        }

        /// <summary>
        /// Applied once, when the constructor builds the shared request, so every load is tagged
        /// for child-directed treatment.
        /// </summary>
        private bool TagForChildDirectedTreatmentEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports false before initialization, and otherwise the SDK's loaded state when an ad
        /// exists. With no ad it reports false, but it may also start a due retry, so reading it
        /// has side effects.
        /// </summary>
        private bool IsReady
        {
            get
            {
                if (!_inited)
                {
                    return false;
                }
                if (_interstitialAd != null)
                {
                    bool isLoaded;
                    try
                    {
                        // An exception from the SDK check counts as not loaded rather than
                        // propagating to the caller.
                        isLoaded = _interstitialAd.IsLoaded();
                    }
                    catch (Exception ex)
                    {
                        isLoaded = false;
                        Debug.LogErrorFormat("[AdMobProvider] InterstitialAd.IsLoaded() failed. Error: {0}\r\nStacktrace:\r\n{1}", ex.Message, ex.StackTrace);
                    }
                    return isLoaded;
                }
                else
                {
                    // The timestamp is cleared before loading, so a due retry starts only once.
                    // Another one is scheduled only if this load fails again.
                    if (_nextAdLoadTimestamp.HasValue && DateTime.UtcNow >= _nextAdLoadTimestamp.Value)
                    {
                        _nextAdLoadTimestamp = null;
                        LoadAd();
                    }
                    return false;
                }
            }
        }
    }
}
