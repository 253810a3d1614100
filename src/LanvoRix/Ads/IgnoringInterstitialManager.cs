namespace LanvoRix.Ads
{
    /// <summary>
    /// A manager that ignores every call, used while a provider has no real manager.
    /// </summary>
    public class IgnoringInterstitialManager : IInterstitialManager
    {
        public void OnInterstitialWillAppear(IInterstitialProvider provider)
        {
        }

        public void OnInterstitialDidDisappear(IInterstitialProvider provider)
        {
        }
    }
}
