// Stand-in for GoogleMobileAds.Api.InterstitialAd (Google Mobile Ads plugin): loads a frame later, shows (printing its ad unit) and closes at once; no network.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private int _loadFrame;
        private bool _loading;
        private bool _loaded;
        private bool _destroyed;
        private readonly string _adUnitId;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>Never raised: loads do not fail here, so handlers are not kept.</summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>The ad is loaded at the end of the next frame (IsLoaded then answers true).</summary>
        public void LoadAd(AdRequest request)
        {
            if (_destroyed || _loading || _loaded)
            {
                return;
            }
            _loading = true;
            _loadFrame = Time.frameCount;
            Engine.FrameEnded += OnFrameEnded;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>A loaded ad shows (its ad unit is printed) and is closed at once: OnAdClosed is raised before Show returns. Otherwise nothing happens.</summary>
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }
            _loaded = false;
            Console.WriteLine("Interstitial: " + _adUnitId);
            EventHandler<EventArgs> closed = OnAdClosed;
            if (closed != null)
            {
                closed(this, EventArgs.Empty);
            }
        }

        /// <summary>Drops the ad and any load in progress.</summary>
        public void Destroy()
        {
            _destroyed = true;
            _loaded = false;
            if (_loading)
            {
                _loading = false;
                Engine.FrameEnded -= OnFrameEnded;
            }
        }

        private void OnFrameEnded()
        {
            if (Time.frameCount != _loadFrame)
            {
                Engine.FrameEnded -= OnFrameEnded;
                _loading = false;
                _loaded = true;
            }
        }
    }
}
