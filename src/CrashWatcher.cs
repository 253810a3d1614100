using UnityEngine;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;
using System;

/// Interstitial manager that stores provider names when shown.
public sealed class CrashWatchingInterstitialManager : DefaultInterstitialManager<CrashWatchingInterstitialManager>
{
    /// Constructor
    public CrashWatchingInterstitialManager() : base()
    {
    }

    /// Called when an interstitial appears.
    public override void OnInterstitialWillAppear(IInterstitialProvider provider)
    {
        // The base handler runs before the activity is recorded, so any bookkeeping it does comes
        // first.
        base.OnInterstitialWillAppear(provider);

        // The name carries an "(Interstitial)" suffix so it can't clash with the video entry for
        // the same provider type.
        Singleton<CrashWatcher>.Instance.ActivityWillStart(GetProviderName(provider.GetType()));
    }

    /// Retrieves a unique interstitial provider name.
    public static string GetProviderName(Type type)
    {
        // Appending a suffix keeps one provider class distinct across ad kinds, e.g. a type named
        // P gives "P(Interstitial)" here and "P(Video)" in the video manager.
        return type.Name + "(Interstitial)";
    }

    /// Returns true if a provider is to be enabled.
    public static bool IsEnabled(Type type)
    {
        // This must build the name the same way as the shown path does, or the enabled lookup and
        // the recorded activity won't match.
        return Singleton<CrashWatcher>.Instance.IsProviderEnabled(GetProviderName(type));
    }

    /// Determines if an interstitial can be shown.
    protected override bool CanShowInterstitial()
    {
        // An interstitial is blocked while the popup manager is missing, has popups disabled or
        // already has a popup open; the base check runs only after all of these pass.
        return (
            SingletonMonobehaviour<PopupManager>.IsAvailable &&
            SingletonMonobehaviour<PopupManager>.Instance.PopupsMayOpen &&
            !SingletonMonobehaviour<PopupManager>.Instance.PopupIsOpen()) &&
            base.CanShowInterstitial();
    }
}

/// Video manager that stores provider names when shown.
public class CrashWatchingVideoManager : DefaultVideoManager<CrashWatchingVideoManager>
{
    /// Constructor
    public CrashWatchingVideoManager() : base()
    {
    }

    /// Called when a video ad appears.
    public override void OnVideoWillAppear(IVideoProvider provider)
    {
        // The critical process is registered after the base handler, so a session restart is held
        // back for the whole time the video is on screen.
        base.OnVideoWillAppear(provider);

        // Register a critical process to prevent session restart during video ad view.
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.RegisterCriticalProcess(this);

        // The "(Video)" suffix keeps this entry apart from an interstitial from the same provider
        // type.
        Singleton<CrashWatcher>.Instance.ActivityWillStart(GetProviderName(provider.GetType()));
    }

    /// Called when a video ad completes.
    public override void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward)
    {
        // Unregister critical process.
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);

        // Unregistering before the base call releases the restart block even if the base handler
        // fails.
        base.OnVideoCompleted(provider, fullView, reward);
    }

    /// Called when a video ad call failed.
    /// This can happen when looking up offers by the provider, or when the provider failed to play the ad.
    public override void OnVideoFailed(IVideoProvider provider)
    {
        // Unregister critical process.
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);

        // A failed video also has to unregister, or the session restarter would stay blocked with
        // no completion to follow.
        base.OnVideoFailed(provider);
    }

    /// Retrieves a unique video provider name.
    public static string GetProviderName(Type type)
    {
        // Must stay in step with IsEnabled, which looks up the same suffixed name.
        return type.Name + "(Video)";
    }

    /// Returns true if a provider is to be enabled.
    public static bool IsEnabled(Type type)
    {
        return Singleton<CrashWatcher>.Instance.IsProviderEnabled(GetProviderName(type));
    }
}

/// Remembers which ad provider activity was running, so that a provider that keeps the app
/// from coming back can be turned off.
public sealed class CrashWatcher : Singleton<CrashWatcher>
{
    /// Records that an activity, e.g. "AdMobProvider(Interstitial)", starts now.
    public void ActivityWillStart(string activity)
    {
        throw new NotImplementedException();
    }

    /// Returns false for a provider that has been turned off.
    public bool IsProviderEnabled(string provider)
    {
        throw new NotImplementedException();
    }
}
