using System;
using System.Collections.Generic;

using UnityEngine;

using IXBERO.Cloud.Extensions;
using IXBERO.Core;
using IXBERO.Core.Utilities;
using IXBERO.Storage;

using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.Tracking;

public class GameInterface : Singleton<GameInterface>, IAppInfo, IGameInterface
{
    #region Public methods

    // ------------------------------------------------------------------------
    public GameInterface()
    {
        ServiceLocator.RegistorServiceObject<IGameInterface>(this);
        ServiceLocator.RegistorServiceObject<IAppInfo>(this);
    }

    #endregion // Public methods

    #region IAppInfo

    // ------------------------------------------------------------------------
    public string GetApplicationId()
    {
        return CIGGameConstants.PackageName;
    }

    // ------------------------------------------------------------------------
    public string GetApplicationUrlScheme()
    {
        return "tropictownislandcitybay";
    }

	// ------------------------------------------------------------------------
	public string GetApplicationVersion()
	{
		return "1.2.9";
	}

	// ------------------------------------------------------------------------
	public int GetApplicationBuildNumber()
	{
		return 21208;
	}

    #endregion // IAppInfo

    #region IGameInterface implementation

    // ------------------------------------------------------------------------
    public IEnumerable<T> GetProviders<T>() where T : class
    {
        System.Type interfaceType = typeof(T).GetCompatibleTypeInfo();

        if (interfaceType.IsAssignableFrom(typeof(IInterstitialProvider).GetCompatibleTypeInfo()))
        {
            yield return Singleton<AdMobProvider>.Instance as T; // Interstitials
        }

        if (interfaceType.IsAssignableFrom(typeof(IVideoProvider).GetCompatibleTypeInfo()))
        {
            yield return Singleton<AdColonyProvider>.Instance as T; // Videos
            yield return Singleton<VungleProvider>.Instance as T; // Videos
        }

        if (interfaceType.IsAssignableFrom(typeof(ITracker).GetCompatibleTypeInfo()))
        {
            yield return Singleton<LanvoRix.Tracking.GoogleAnalytics>.Instance as T; // Trackers
            yield return Singleton<LanvoRix.Tracking.GoogleAnalytics>.Instance as T; // Trackers
        }
    }

    // ------------------------------------------------------------------------
    public DeviceFormFactor GetDeviceFormFactor()
    {
        return MultiplatformManager.Instance.NativeBindings.DeviceFormFactor;
    }

    // ------------------------------------------------------------------------
    public void TrackScreenView(string screen)
    {
        Trackers.Instance.Track(new ScreenView(screen));
    }

    // ------------------------------------------------------------------------
    public void RegisterOnApplicationPauseHandler(Action<bool> action)
    {
        if (_listener == null)
        {
            var go = new GameObject();
            go.name = "OnApplicationPauseListener";
            _listener = go.AddComponent<ApplicationPauseListener>();
            GameObject.DontDestroyOnLoad(go);
        }
        _listener.applicationPauseEvent += (bool state) => { action(state); };
    }

    // ------------------------------------------------------------------------
    public long GetUserId()
    {
        long result = -1;

        if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
        {
            result = SingletonMonobehaviour<CIGWebService>.Instance.UserId;
        }
        else
        {
            var storage = Storage.Get(StorageLifecycle.Player);
            result = storage.Root.GetLong("userId", -1);
        }

        return result;
    }

    // ------------------------------------------------------------------------
    public string GetUserKey()
    {
        string result = string.Empty;

        if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
        {
            result = SingletonMonobehaviour<CIGWebService>.Instance.UserKey;
        }
        else
        {
            var storage = Storage.Get(StorageLifecycle.Player);
            result = storage.Root.GetString("userKey", string.Empty);
        }

        return result;
    }

    // ------------------------------------------------------------------------
    public bool IsWebServiceAvailable()
    {
        return SingletonMonobehaviour<CIGWebService>.IsAvailable;
    }

    // ------------------------------------------------------------------------
    public void RegisterPullRequestCompletedHandler(Action action)
    {
        if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
        {
            SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted += () => { action(); };
        }
        else
        {
            Debug.LogWarning("GameInterface.RegisterPullRequestCompletedHandler: no CIGWebService instance available.");
        }
    }

    // ------------------------------------------------------------------------
    public Dictionary<string, string> GetServerSettings()
    {
        Dictionary<string, string> result = null;

        if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
        {
            var properties = SingletonMonobehaviour<CIGWebService>.Instance.Properties;
            result = properties;
        }
        else
        {
            Debug.LogWarning("GameInterface.GetServerSettings: no CIGWebService instance available.");
            result = new Dictionary<string, string>();
        }

        return result;
    }

    // ------------------------------------------------------------------------
    public void ForcePullRequest()
    {
        if (SingletonMonobehaviour<CIGWebService>.IsAvailable)
        {
            SingletonMonobehaviour<CIGWebService>.Instance.ForcePullRequest();
        }
        else
        {
            Debug.LogWarning("GameInterface.ForcePullRequest: no CIGWebService instance available.");
        }
    }

    // ------------------------------------------------------------------------
    public void MuteAudio()
    {
        if (SingletonMonobehaviour<CIGAudioManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGAudioManager>.Instance.Mute();
        }
    }

    // ------------------------------------------------------------------------
    public void RestoreAudio()
    {
        if (SingletonMonobehaviour<CIGAudioManager>.IsAvailable)
        {
            SingletonMonobehaviour<CIGAudioManager>.Instance.Unmute();
        }
    }

    // ------------------------------------------------------------------------
    public long GetTotalMinutesPlayed()
    {
        long minutesPlayed = 0;

        if (SingletonMonobehaviour<CIGGameState>.IsAvailable)
        {
            minutesPlayed = SingletonMonobehaviour<CIGGameState>.Instance.TotalMinutesPlayed;
        }
        else
        {
            minutesPlayed = CIGGameState.PeekValue<long>("TotalMinutesPlayed", 0);
        }

        return minutesPlayed;
    }

    // ------------------------------------------------------------------------
    public bool ShowAdInfoPopup()
    {
        return true;
    }

    // ------------------------------------------------------------------------
    public void ShowFullscreenOverlay()
    {
        CIGLoadingScreen[] loadingScreens = GameObject.FindObjectsOfType<CIGLoadingScreen>();
        foreach (CIGLoadingScreen loadingScreen in loadingScreens)
        {
            loadingScreen.ShowOverlay();
        }

        PopupManager[] popups = GameObject.FindObjectsOfType<PopupManager>();
        foreach (PopupManager popup in popups)
        {
            popup.ShowOverlay();
        }
    }

    // ------------------------------------------------------------------------
    public void HideFullscreenOverlay()
    {
        CIGLoadingScreen[] loadingScreens = GameObject.FindObjectsOfType<CIGLoadingScreen>();
        foreach (CIGLoadingScreen loadingScreen in loadingScreens)
        {
            loadingScreen.HideOverlay();
        }

        PopupManager[] popups = GameObject.FindObjectsOfType<PopupManager>();
        foreach (PopupManager popup in popups)
        {
            popup.HideOverlay();
        }
    }

    // ------------------------------------------------------------------------
    public void AddVideoWatched()
    {
        VideoRewards2Manager.Instance.OnVideoWatched();
    }

    // ------------------------------------------------------------------------
    public string GetCountryCode()
    {
        return LanvoRix.MultiplatformManager.Instance.NativeBindings.CountryCode;
    }

    // ------------------------------------------------------------------------
    public INativeBindings GetNativeBindings()
    {
        return LanvoRix.MultiplatformManager.Instance.NativeBindings;
    }

    // ------------------------------------------------------------------------
    public bool IsChineseBuild
    {
        get
        {
            bool zhiMarketId = false;

#if MARKETID_ZHI
    zhiMarketId = true;
#endif

            return zhiMarketId;
        }
    }

    // ------------------------------------------------------------------------
    public bool IsIOSBuild
    {
        get
        {
            return false;
        }
    }

    #endregion // IGameInterface implementation

    #region Variables

    private ApplicationPauseListener _listener;

    #endregion // Variables
}
