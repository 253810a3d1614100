using System;
using System.Collections.Generic;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Gathers the game's video providers, shows a video from an available one (picked by
    /// weight) and raises the watched, failed and availability events.
    /// </summary>
    public class DefaultVideoManager<T> : Singleton<T>, IVideoManager where T : class, new()
    {
        /// <summary>Raised with (full view, reward currency) when a video ends.</summary>
        public event Action<bool, string> VideoWatchedEvent;
        public event Action VideoFailedEvent;
        public event Action<bool> VideoAvailabilityChangedEvent;

        private readonly List<IVideoProvider> _providers = new List<IVideoProvider>();
        private bool _lastAvailable;
        private bool _showing;

        /// <summary>
        /// False until InitProviders has found a provider with a video loaded.
        /// </summary>
        public bool VideoAvailable
        {
            get { return _providers.Exists(p => p.IsVideoAvailable()); }
        }

        /// <summary>
        /// Asks the game for its video providers and starts them, once; later calls (each island
        /// start) do nothing.
        /// </summary>
        public void InitProviders()
        {
            if (_providers.Count > 0)
            {
                return;
            }
            foreach (IVideoProvider provider in SharedAdState.gameInterface.GetProviders<IVideoProvider>())
            {
                if (provider != null)
                {
                    _providers.Add(provider);
                }
            }
            foreach (IVideoProvider provider in _providers)
            {
                provider.SetVideoManager(this);
                provider.Init();
            }
        }

        /// <summary>
        /// Plays a video from one of the providers that have one, picked at random in proportion
        /// to their VideoWeight. With none, VideoFailedEvent is raised.
        /// </summary>
        public void ShowVideo()
        {
            List<IVideoProvider> available = _providers.FindAll(p => p.IsVideoAvailable() && p.VideoWeight() > 0);
            int total = 0;
            foreach (IVideoProvider provider in available)
            {
                total += provider.VideoWeight();
            }
            if (total == 0)
            {
                if (VideoFailedEvent != null)
                {
                    VideoFailedEvent();
                }
                return;
            }
            int pick = UnityEngine.Random.Range(0, total);
            foreach (IVideoProvider provider in available)
            {
                pick -= provider.VideoWeight();
                if (pick < 0)
                {
                    // A provider that cannot play after all reports OnVideoFailed itself.
                    provider.ShowVideo();
                    return;
                }
            }
        }

        public virtual void OnVideoWillAppear(IVideoProvider provider)
        {
            _showing = true;
            Singleton<SharedAdState>.Instance.fullScreenAdShowing = true;
            SharedAdState.gameInterface.MuteAudio();
        }

        public virtual void OnVideoFailed(IVideoProvider provider)
        {
            VideoEnded();
            if (VideoFailedEvent != null)
            {
                VideoFailedEvent();
            }
        }

        /// <summary>
        /// A full view counts as a watched video for the reward limits (IGameInterface.AddVideoWatched).
        /// </summary>
        public virtual void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
        {
            VideoEnded();
            if (fullView)
            {
                SharedAdState.gameInterface.AddVideoWatched();
            }
            if (VideoWatchedEvent != null)
            {
                VideoWatchedEvent(fullView, reward);
            }
        }

        /// <summary>
        /// Raises VideoAvailabilityChangedEvent when VideoAvailable (over all providers) changes.
        /// </summary>
        public virtual void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
        {
            bool now = VideoAvailable;
            if (now != _lastAvailable)
            {
                _lastAvailable = now;
                if (VideoAvailabilityChangedEvent != null)
                {
                    VideoAvailabilityChangedEvent(now);
                }
            }
        }

        private void VideoEnded()
        {
            if (_showing)
            {
                _showing = false;
                Singleton<SharedAdState>.Instance.fullScreenAdShowing = false;
                SharedAdState.gameInterface.RestoreAudio();
            }
        }
    }
}
