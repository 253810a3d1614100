using System;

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

        public bool VideoAvailable
        {
            get { throw new NotImplementedException(); }
        }

        public void InitProviders()
        {
            throw new NotImplementedException();
        }

        public void ShowVideo()
        {
            throw new NotImplementedException();
        }

        public virtual void OnVideoWillAppear(IVideoProvider provider)
        {
            throw new NotImplementedException();
        }

        public virtual void OnVideoFailed(IVideoProvider provider)
        {
            throw new NotImplementedException();
        }

        public virtual void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
        {
            throw new NotImplementedException();
        }

        public virtual void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
        {
            throw new NotImplementedException();
        }
    }
}
