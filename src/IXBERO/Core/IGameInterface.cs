using System;
using System.Collections.Generic;

namespace IXBERO.Core
{
    /// <summary>
    /// The game-side services the ad and tracking framework uses; found through
    /// ServiceLocator.Find&lt;IGameInterface&gt;().
    /// </summary>
    public interface IGameInterface
    {
        /// <summary>
        /// The providers (interstitial, video, tracker) that implement T.
        /// </summary>
        IEnumerable<T> GetProviders<T>() where T : class;

        DeviceFormFactor GetDeviceFormFactor();

        void TrackScreenView(string screen);

        void RegisterOnApplicationPauseHandler(Action<bool> action);

        long GetUserId();

        string GetUserKey();

        bool IsWebServiceAvailable();

        void RegisterPullRequestCompletedHandler(Action action);

        Dictionary<string, string> GetServerSettings();

        void ForcePullRequest();

        void MuteAudio();

        void RestoreAudio();

        long GetTotalMinutesPlayed();

        bool ShowAdInfoPopup();

        void ShowFullscreenOverlay();

        void HideFullscreenOverlay();

        void AddVideoWatched();

        string GetCountryCode();

        INativeBindings GetNativeBindings();

        bool IsChineseBuild { get; }

        bool IsIOSBuild { get; }
    }
}
