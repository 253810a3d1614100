namespace LanvoRix.Ads
{
    /// <summary>
    /// The moment an interstitial is asked for: the loading screen or a level-up.
    /// </summary>
    public enum InterstitialType
    {
        LoadingScreen,
        LevelUp
    }
}
