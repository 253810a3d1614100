/*
 * Exposes two server-driven Unity Ads settings, AppId (defaulting to empty) and Weight (defaulting
 * to 1). GetKeys names both keys.
 */
using IXBERO.Core;
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix.Ads
{
    public class UnityAdsSettings : SettingsObject<UnityAdsSettings>
    {
        private const string AppIdKey = "AppId";
        private const string WeightKey = "Weight";

        public string AppId
        {
            get
            {
                return GetSetting(AppIdKey, string.Empty);
            }
        }

        public int Weight
        {
            get
            {
                // A missing setting falls back to "1", giving 1. "3" gives 3, while an unparseable
                // value such as "x" logs a warning and gives 1.
                string weightStr = GetSetting(WeightKey, "1");
                int weight;
                if (int.TryParse(weightStr, out weight))
                {
                    return weight;
                }
                else
                {
                    Debug.LogWarning("Could not parse ad setting weight to int");
                    return 1;
                }
            }
        }

        public override List<string> GetKeys()
        {
            var keys = new List<string>();
            keys.Add(AppIdKey);
            keys.Add(WeightKey);
            return keys;
        }
    }
}
