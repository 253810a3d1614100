namespace LanvoRix.Ads
{
    /// <summary>
    /// A manager that ignores every call, used while a provider has no real manager.
    /// </summary>
    public class IgnoringVideoManager : IVideoManager
    {
        public void OnVideoWillAppear(IVideoProvider provider)
        {
        }

        public void OnVideoFailed(IVideoProvider provider)
        {
        }

        public void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
        {
        }

        public void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
        {
        }
    }
}
