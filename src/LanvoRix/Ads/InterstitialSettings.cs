using System.Collections.Generic;
using IXBERO.Core;

namespace LanvoRix.Ads
{
    /// <summary>
    /// Server settings for interstitials. SharedAdState copies the WebserviceSettingKeys from the
    /// server; the list stays empty until the interstitial manager's settings are written.
    /// </summary>
    public class InterstitialSettings : SettingsObject<InterstitialSettings>
    {
        public IEnumerable<string> WebserviceSettingKeys
        {
            get { return GetKeys(); }
        }

        public override List<string> GetKeys()
        {
            return new List<string>();
        }
    }
}
