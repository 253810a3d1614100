namespace LanvoRix.Ads
{
    /// <summary>
    /// Told by an interstitial provider when its ad appears and disappears.
    /// </summary>
    public interface IInterstitialManager
    {
        void OnInterstitialWillAppear(IInterstitialProvider provider);
        void OnInterstitialDidDisappear(IInterstitialProvider provider);
    }
}
