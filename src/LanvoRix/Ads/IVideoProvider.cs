namespace LanvoRix.Ads
{
    /// <summary>
    /// An ad network that shows rewarded videos; the weight sets how often it is picked.
    /// </summary>
    public interface IVideoProvider
    {
        void Init();
        bool ShowVideo();
        void SetVideoManager(IVideoManager manager);
        int VideoWeight();
        bool IsVideoAvailable();
        string VideoRewardCurrency();
    }
}
