/*
 * Android implementation of the consent interface that forwards every call to a static Java class
 * loaded by its full name. Each member opens its own AndroidJavaClass handle and disposes it with
 * using, so no handle is kept between calls. Any exception is logged with its message and stack
 * trace and never rethrown, and the getters then return a fixed fallback.
 */
using System;
using UnityEngine;

namespace CIG {
    public class AndroidConsentRequester : IConsentRequester {
        /// <summary>
        /// Fully qualified Java class name. It must match the native plugin's class exactly, or
        /// every call fails and falls back.
        /// </summary>
        const string NativeClassName = "net.obnevex.consentrequester.ConsentRequester";

        public AndroidConsentRequester () {
        }

        public void ResetConsent () {
            try {
                // Java methods are matched by their string names, so a mismatched name surfaces
                // only as a caught, logged exception.
                using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                    consentRequester.CallStatic ("resetConsent");
                }
            } catch (Exception ex) {
                Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to Reset the Consent. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
            }

        }

        /// <summary>
        /// Passes the dialog texts and the name of a GameObject and method to the Java side. No
        /// result is returned here, so the caller must have that object and method ready.
        /// </summary>
        public void ShowConsentDialog (string title, string message, string tosButtonLabel, string acceptButtonLabel, string callbackGameObjectName, string callbackMethodName) {
            try {
                using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                    consentRequester.CallStatic ("showConsentDialog", title, message, tosButtonLabel, acceptButtonLabel, callbackGameObjectName, callbackMethodName);
                }
            } catch (Exception ex) {
                Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to show the Consent Dialog. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
            }
        }

        public bool IsLocatedInEU {
            get {
                try {
                    using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                        return consentRequester.CallStatic<bool> ("isLocatedInEU");
                    }
                } catch (Exception ex) {
                    Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to obtain Is Located In EU value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // On failure this assumes the user is in the EU, unlike the other getters, which
                // fall back to false or 0.
                return true;
            }
        }

        public bool HasRequestedConsent {
            get {
                try {
                    using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                        return consentRequester.CallStatic<bool> ("hasRequestedConsent");
                    }
                } catch (Exception ex) {
                    Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to obtain Requested Consent value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // If the Java call fails, consent counts as not yet requested.
                return false;
            }
        }

        public bool HasConsent {
            get {
                try {
                    using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                        return consentRequester.CallStatic<bool> ("hasConsent");
                    }
                } catch (Exception ex) {
                    Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to obtain Consent value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // On failure consent is treated as not given.
                return false;
            }
        }

        public long ConsentRequestTimeStamp {
            get {
                try {
                    using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                        // Reads a Java long through CallStatic<long>, with 0 as the fallback on
                        // failure.
                        return consentRequester.CallStatic<long> ("getConsentTimeStamp");
                    }
                } catch (Exception ex) {
                    Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to obtain Consent value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                return 0;
            }
        }

        public bool IsShowingConsentDialog {
            get {
                try {
                    using (AndroidJavaClass consentRequester = new AndroidJavaClass (NativeClassName)) {
                        return consentRequester.CallStatic<bool> ("isShowingConsentDialog");
                    }
                } catch (Exception ex) {
                    Debug.LogErrorFormat ("[" + nameof (AndroidConsentRequester) + "] Failed to obtain Consent Dialog Status. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // On failure the dialog is reported as not showing.
                return false;
            }
        }
    }
}
