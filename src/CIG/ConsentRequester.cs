/*
 * Static entry point for consent handling that forwards every call to one requester instance
 * chosen in the static constructor, so callers never pick an implementation themselves.
 */
using UnityEngine;

namespace CIG {
    public static class ConsentRequester {
        public const string ConsentDialogResultCancelled = "cancelled";

        static IConsentRequester _consentRequester;

        static ConsentRequester () {
            // The requester is created once, on first access to any member of this class, and is
            // kept for the rest of the process.
            _consentRequester = new AndroidConsentRequester ();

        }

        public static void ShowConsentDialog (string title, string message, string tosButtonLabel, string acceptButtonLabel, string callbackGameObjectName, string callbackMethodName) {
            _consentRequester.ShowConsentDialog (title, message, tosButtonLabel, acceptButtonLabel, callbackGameObjectName, callbackMethodName);
        }

        public static void ResetConsent () {
            _consentRequester.ResetConsent ();
        }

        public static bool IsLocatedInEU {
            get { return _consentRequester.IsLocatedInEU; }
        }

        public static bool HasRequestedConsent {
            get { return _consentRequester.HasRequestedConsent; }
        }

        public static bool HasConsent {
            get { return _consentRequester.HasConsent; }
        }

        public static long ConsentRequestTimeStamp {
            get { return _consentRequester.ConsentRequestTimeStamp; }
        }

        public static bool IsShowingConsentDialog {
            get { return _consentRequester.IsShowingConsentDialog; }
        }

        public static bool IsAvailableOnPlatform {
            // True whenever the static constructor has assigned a requester, which it does on
            // first access.
            get { return _consentRequester != null; }
        }

    }
}
