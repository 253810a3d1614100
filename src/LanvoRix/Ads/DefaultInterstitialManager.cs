using System;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Shows an interstitial from the game's providers on the loading screen and on level-ups
    /// when CanShowInterstitial allows it, and remembers when the ad info popup was last shown.
    /// </summary>
    public class DefaultInterstitialManager<T> : Singleton<T>, IInterstitialManager where T : class, new()
    {
        public virtual void OnInterstitialWillAppear(IInterstitialProvider provider)
        {
            throw new NotImplementedException();
        }

        public virtual void OnInterstitialDidDisappear(IInterstitialProvider provider)
        {
            throw new NotImplementedException();
        }

        public void OnLoadingScreen()
        {
            throw new NotImplementedException();
        }

        public void OnLevelUp(int level)
        {
            throw new NotImplementedException();
        }

        public DateTime GetLastInfoPopupDate()
        {
            throw new NotImplementedException();
        }

        protected virtual bool CanShowInterstitial()
        {
            throw new NotImplementedException();
        }
    }
}
