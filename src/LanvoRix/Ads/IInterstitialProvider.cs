/*
 * Declares what an interstitial ad network answers for each InterstitialType: whether it serves
 * that type, whether an ad is ready, preloading and showing it, and which manager it tells when
 * its ad appears and disappears.
 */
namespace LanvoRix.Ads
{
    /// <summary>
    /// An ad network that shows full-screen interstitials.
    /// </summary>
    public interface IInterstitialProvider
    {
        bool AvailableForInterstitialType(InterstitialType type);
        bool IsInterstitialReady(InterstitialType type);
        void PreloadInterstitial(InterstitialType type);
        void ShowInterstitial(InterstitialType type);
        bool PullRequestAfterInterstitial(InterstitialType type);
        bool RequireOverlayForInterstitial(InterstitialType type);
        void SetInterstitialManager(IInterstitialManager manager);
    }
}
