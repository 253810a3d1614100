/*
 * Supplies rewarded videos through the Vungle SDK for one placement. Init subscribes to the
 * initialize and playable events and starts the SDK. Availability is pushed to the video manager
 * when one is set and on each playable event. ShowVideo marks the provider busy and subscribes to
 * the finish event for that play. OnAdFinished unsubscribes, clears the busy flag and reports the
 * result. VideoWeight returns the fixed weight of 2.
 */
using IXBERO.Core;
using UnityEngine;

namespace LanvoRix.Ads
{
    public sealed class VungleProvider : Singleton<VungleProvider>, IVideoProvider
    {
        private const int Weight = 2;
        private const string AndroidAppId = "YOUR_ANDROID_VUNGLE_APP_ID";
        private const string AndroidPlacementId = "YOUR_ANDROID_VUNGLE_PLACEMENT_ID";
        private const string iOSAppId = "YOUR_IOS_VUNGLE_APP_ID";
        private const string iOSPlacementId = "YOUR_IOS_VUNGLE_PLACEMENT_ID";
        private const string WsaAppId = "YOUR_WSA_VUNGLE_APP_ID";
        private const string WsaPlacementId = "YOUR_WSA_VUNGLE_PLACEMENT_ID";

        private const string AmazonAppId = "YOUR_AMAZON_VUNGLE_APP_ID";
        private const string AmazonPlacementId = "YOUR_AMAZON_VUNGLE_PLACEMENT_ID";

        private bool _isInitialized;
        private bool _busy;

        /// <summary>
        /// Starts as a do-nothing manager so that callbacks arriving before SetVideoManager need no
        /// null check.
        /// </summary>
        private IVideoManager _videoManager = new IgnoringVideoManager();

        public VungleProvider()
        {
            _isInitialized = false;
            _busy = false;
        }

        /// <summary>
        /// The guard makes repeated calls harmless. The flag is set right after init is called, and
        /// IsReady also needs the SDK to report the ad as available.
        /// </summary>
        public void Init()
        {
            if (!_isInitialized)
            {
                Vungle.onInitializeEvent += OnInitialized;
                Vungle.adPlayableEvent += OnAdPlayable;
                var placements = new[] { DefaultPlacementId };
                Vungle.init(AppId, placements);
                _isInitialized = true;
            }
        }

        /// <summary>
        /// When not ready, the manager is told the video failed and false is returned, so no finish
        /// handler is attached.
        /// </summary>
        public bool ShowVideo()
        {
            if (IsReady)
            {
                _busy = true;
                // The finish handler is attached per play and removed in OnAdFinished, so each
                // play produces one completion report.
                Vungle.onAdFinishedEvent += OnAdFinished;
                SharedAdState.gameInterface.TrackScreenView("Vungle Video");
                _videoManager.OnVideoWillAppear(this);
                Vungle.playAd(DefaultPlacementId);
                return true;
            }
            _videoManager.OnVideoFailed(this);
            return false;
        }

        public void SetVideoManager(IVideoManager manager)
        {
            // The new manager is told the current availability at once, without waiting for the
            // next playable event.
            _videoManager = manager ?? new IgnoringVideoManager();
            _videoManager.OnVideoAvailabilityChanged(this, IsVideoAvailable());
        }

        public int VideoWeight()
        {
            return Weight;
        }

        public bool IsVideoAvailable()
        {
            return IsReady;
        }

        public string VideoRewardCurrency()
        {
            return string.Empty;
        }

        private string AppId
        {
            get
            {
                return AndroidAppId;
            }
        }

        private string DefaultPlacementId
        {
            get
            {
                return AndroidPlacementId;
            }
        }

        private bool IsReady
        {
            get
            {
                // Ready only when initialized, not currently playing, and the SDK reports an ad
                // for the placement.
                return _isInitialized && !_busy && Vungle.isAdvertAvailable(DefaultPlacementId);
            }
        }

        private void OnInitialized()
        {
            Vungle.onInitializeEvent -= OnInitialized;
            _isInitialized = true;
        }

        private void OnAdFinished(string placementId, AdFinishedEventArgs args)
        {
            Vungle.onAdFinishedEvent -= OnAdFinished;
            _busy = false;
            // Passes whether the view was completed, and an empty reward currency to match
            // VideoRewardCurrency.
            _videoManager.OnVideoCompleted(this, args.IsCompletedView, string.Empty);
        }

        private void OnAdPlayable(string placementId, bool available)
        {
            // Reports available only for this provider's placement. An event for any other
            // placement reports false.
            _videoManager.OnVideoAvailabilityChanged(this, placementId == DefaultPlacementId && available);
        }
    }
}
