// Stand-in for the device's native consent plugin, the Android library the game reaches through
// the Java bridge under ClassName: no dialog is drawn (it is a printed line), the region is this
// machine's, and what was asked and answered is kept for the process.
using System;
using System.Globalization;
using UnityEngine;

namespace AndroidPlugins
{
    public static class ConsentPlugin
    {
        public const string ClassName = "net.obnevex.consentrequester.ConsentRequester";

        /// <summary>The EU's member states and the rest of the European Economic Area.</summary>
        private static readonly string[] EuropeanEconomicArea =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU",
            "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO",
        };

        private static bool s_requested;
        private static bool s_consent;
        private static long s_timeStamp;
        private static bool s_showing;
        private static string s_callbackObject;
        private static string s_callbackMethod;

        /// <summary>A static method of the plugin's class, as the Java bridge calls it.</summary>
        internal static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "resetConsent":
                    s_requested = s_consent = false;
                    s_timeStamp = 0;
                    return null;
                case "showConsentDialog":
                    s_showing = true;
                    s_callbackObject = (string)args[4];
                    s_callbackMethod = (string)args[5];
                    Console.WriteLine("Consent dialog: " + args[0] + " — " + args[1] + " [" + args[2] + "] [" + args[3] + "]");
                    return null;
                case "isLocatedInEU":
                    string culture = CultureInfo.CurrentCulture.Name;
                    return culture.Length > 0 && Array.IndexOf(EuropeanEconomicArea, new RegionInfo(culture).TwoLetterISORegionName) >= 0;
                case "hasRequestedConsent":
                    return s_requested;
                case "hasConsent":
                    return s_consent;
                case "getConsentTimeStamp":
                    return s_timeStamp;
                case "isShowingConsentDialog":
                    return s_showing;
                default:
                    throw new Exception(ClassName + " has no method " + method);
            }
        }

        /// <summary>
        /// Not the plugin's: the player's choice in the shown dialog, which no one can press here,
        /// so only a test's own call gives it. The answer is kept with its time (milliseconds since
        /// 1970) and sent to the dialog's callback ("accepted" or "cancelled").
        /// </summary>
        public static void Answer(bool accepted)
        {
            if (!s_showing)
            {
                return;
            }
            s_showing = false;
            s_requested = true;
            s_consent = accepted;
            s_timeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            GameObject callback = GameObject.Find(s_callbackObject);
            if (callback != null)
            {
                callback.SendMessage(s_callbackMethod, accepted ? "accepted" : "cancelled", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
