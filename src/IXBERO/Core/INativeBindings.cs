using System.Collections.Generic;

namespace IXBERO.Core
{
    /// <summary>
    /// What the game asks of the phone's own platform.
    /// </summary>
    public interface INativeBindings
    {
        string CountryCode { get; }

        DeviceFormFactor DeviceFormFactor { get; }

        string DeviceOSVersion { get; }

        string Referrer { get; }

        string UniqueID { get; }

        /// <summary>
        /// Locale codes such as "ms-MY", most preferred first.
        /// </summary>
        IEnumerable<string> GetPreferredLanguages();

        void ShowSpinner();

        void HideSpinner();

        void RateThisApp(string appIdentifier, string title, string message);

        void OpenAppInStore(string appId);

        bool IsAppInstalled(string appId);
    }
}
