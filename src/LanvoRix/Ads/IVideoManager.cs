namespace LanvoRix.Ads
{
    /// <summary>
    /// Told by a video provider when its video appears, fails, completes or changes availability.
    /// </summary>
    public interface IVideoManager
    {
        void OnVideoWillAppear(IVideoProvider provider);
        void OnVideoFailed(IVideoProvider provider);
        void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward);
        void OnVideoAvailabilityChanged(IVideoProvider provider, bool available);
    }
}
