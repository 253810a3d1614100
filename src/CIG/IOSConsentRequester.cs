/*
 * iOS implementation of the consent interface backed by native functions linked into the app.
 * Getters and ResetConsent call straight through. ShowConsentDialog queues per-request handlers in
 * static delegates and starts the native alert only if none is showing. The native success or
 * error callback runs every queued handler of its kind and then clears both queues.
 */
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

namespace CIG {
    public class IOSConsentRequester : IConsentRequester {
        public delegate void StringCallback (string message);


        /// <summary>
        /// Multicast delegates that hold the handlers of every request made while an alert is open.
        /// They are static because the native callbacks are static.
        /// </summary>
        static StringCallback _showConsentSuccessCallbacks;
        static StringCallback _showConsentErrorCallbacks;

        static bool _isShowingAlert;

        [DllImport ("__Internal", EntryPoint = "ShowConsentAlert")]
        static extern void ShowConsentAlertInternal (string title, string message, string tosButtonLabel, string acceptButtonLabel, StringCallback successCallback, StringCallback errorCallback);

        [DllImport ("__Internal", EntryPoint = "HasConsent")]
        static extern bool HasConsentInternal ();

        [DllImport ("__Internal", EntryPoint = "HasRequestedConsent")]
        static extern bool HasRequestedConsentInternal ();

        [DllImport ("__Internal", EntryPoint = "GetConsentTimeStamp")]
        static extern long GetConsentTimeStamp ();

        [DllImport ("__Internal", EntryPoint = "ResetConsent")]
        static extern void ResetConsentInternal ();

        [DllImport ("__Internal", EntryPoint = "IsAlertBeingPresented")]
        static extern bool IsAlertBeingPresentedInternal ();

        [DllImport ("__Internal", EntryPoint = "IsLocatedInEU")]
        static extern bool IsLocatedInEUInternal ();

        public IOSConsentRequester () {
        }

        #region IConsentRequester implementation

        public bool IsLocatedInEU {
            get { return IsLocatedInEUInternal (); }
        }


        public bool HasRequestedConsent {
            get { return HasRequestedConsentInternal (); }
        }

        public bool HasConsent {
            get { return HasConsentInternal (); }
        }

        public long ConsentRequestTimeStamp {
            get { return GetConsentTimeStamp (); }
        }

        public bool IsShowingConsentDialog {
            get { return IsAlertBeingPresentedInternal (); }
        }


        public void ResetConsent () {
            ResetConsentInternal ();
        }

        public void ShowConsentDialog (string title, string message, string tosButtonLabel, string acceptButtonLabel, string callbackGameObjectName, string callbackMethodName) {
            var successCallback = new StringCallback (delegate (string result) {
                // The target object is looked up by name only when the result arrives, so it must
                // exist then; if it is not found, the result is dropped.
                var callbackGameObject = GameObject.Find (callbackGameObjectName);
                if (callbackGameObject != null) {
                    callbackGameObject.SendMessage (callbackMethodName, result, SendMessageOptions.DontRequireReceiver);
                }
            });

            var errorCallback = new StringCallback (delegate (string error) {
                Debug.LogErrorFormat ("Error showing consent alert: {0}", error);
            });
            _showConsentSuccessCallbacks += successCallback;
            _showConsentErrorCallbacks += errorCallback;

            // A request made while an alert is open only adds its handlers. Its texts are not
            // shown, and it receives the result of the alert already on screen.
            if (!_isShowingAlert) {
                _isShowingAlert = true;
                ShowConsentAlertInternal (title, message, tosButtonLabel, acceptButtonLabel, OnShowConsentAlertSuccess, OnShowConsentAlertError);
            }
        }

        #endregion

        #region Native Callbacks
        /// <summary>
        /// Marked for AOT so that native code can call this static method through a function
        /// pointer.
        /// </summary>
        [MonoPInvokeCallback (typeof (IOSConsentRequester.StringCallback))]
        static void OnShowConsentAlertSuccess (string message) {
            if (_showConsentSuccessCallbacks != null) {
                _showConsentSuccessCallbacks (message);
            }

            // Both queues are cleared after either outcome, so queued error handlers are dropped
            // on success, and the next request opens a fresh alert.
            _showConsentErrorCallbacks = null;
            _showConsentSuccessCallbacks = null;
            _isShowingAlert = false;
        }

        [MonoPInvokeCallback (typeof (IOSConsentRequester.StringCallback))]
        static void OnShowConsentAlertError (string error) {
            if (_showConsentErrorCallbacks != null) {
                _showConsentErrorCallbacks (error);
            }

            _showConsentErrorCallbacks = null;
            _showConsentSuccessCallbacks = null;
            _isShowingAlert = false;
        }
        #endregion
    }
}
