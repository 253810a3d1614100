namespace LanvoRix.Ads
{
    /// <summary>
    /// Video provider for the AdColony network. The AdColony SDK is not part of this project, so
    /// this provider never has a video: it reports none available and fails every show.
    /// </summary>
    public sealed class AdColonyProvider : Singleton<AdColonyProvider>, IVideoProvider
    {
        private IVideoManager _videoManager = new IgnoringVideoManager();

        public void Init()
        {
        }

        public bool ShowVideo()
        {
            _videoManager.OnVideoFailed(this);
            return false;
        }

        public void SetVideoManager(IVideoManager manager)
        {
            _videoManager = manager ?? new IgnoringVideoManager();
            _videoManager.OnVideoAvailabilityChanged(this, false);
        }

        public int VideoWeight()
        {
            return 1;
        }

        public bool IsVideoAvailable()
        {
            return false;
        }

        public string VideoRewardCurrency()
        {
            return string.Empty;
        }
    }
}
