using UnityEngine;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Ads;
using System;
using System.Collections.Generic;
using IXBERO.Storage;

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
    /// A provider is turned off after this many crashes in a row.
    private const int MaxCrashes = 3;
    private const string StorageKey = "CrashWatcher";
    private const string RunningKey = "Running";

    private Listener _listener;

    /// An activity still recorded from the last run was running when the app went down, so it
    /// counts as a crash of that provider.
    public CrashWatcher()
    {
        string running = Running;
        if (running != null)
        {
            State[running] = Crashes(running) + 1;
            State.Remove(RunningKey);
            Save();
            Debug.LogWarning(string.Format("[CrashWatcher] The app went down during {0} ({1} in a row).", running, Crashes(running)));
        }
    }

    /// Records that an activity, e.g. "AdMobProvider(Interstitial)", starts now.
    public void ActivityWillStart(string activity)
    {
        if (_listener == null)
        {
            var go = new GameObject("CrashWatcher");
            GameObject.DontDestroyOnLoad(go);
            _listener = go.AddComponent<Listener>();
        }
        State[RunningKey] = activity;
        // Written at once: a crash leaves no later save.
        Save();
    }

    /// Returns false for a provider that has been turned off.
    public bool IsProviderEnabled(string provider)
    {
        return Crashes(provider) < MaxCrashes;
    }

    /// The app came back to the foreground or quits: the running activity did not take it down,
    /// so that provider's count starts again.
    private void ActivityDidEnd()
    {
        string running = Running;
        if (running != null)
        {
            State.Remove(RunningKey);
            State.Remove(running);
            Save();
        }
    }

    private string Running
    {
        get
        {
            object value;
            return State.TryGetValue(RunningKey, out value) ? value as string : null;
        }
    }

    private int Crashes(string provider)
    {
        object value;
        return State.TryGetValue(provider, out value) && value is int ? (int)value : 0;
    }

    private static Dictionary<string, object> State
    {
        get { return Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey); }
    }

    private static void Save()
    {
        Storage.SaveLifecycle(StorageLifecycle.Forever, false);
    }

    /// An ad shows in an activity of its own, which sends the app to the background; the app's
    /// return (or a clean quit) ends it.
    private sealed class Listener : MonoBehaviour
    {
        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                Singleton<CrashWatcher>.Instance.ActivityDidEnd();
            }
        }

        private void OnApplicationQuit()
        {
            Singleton<CrashWatcher>.Instance.ActivityDidEnd();
        }
    }
}
