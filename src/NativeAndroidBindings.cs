using System.Collections.Generic;
using System.Globalization;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The phone's own platform. The device is not rebuilt here, so each answer comes from what the
/// engine offers on this machine: its culture, SystemInfo, or a printed line.
/// </summary>
public class NativeAndroidBindings : INativeBindings
{
    public string CountryCode
    {
        get { return CultureInfo.CurrentCulture.Name.Length > 0 ? new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName : "US"; }
    }

    public DeviceFormFactor DeviceFormFactor
    {
        get { return DeviceFormFactor.Phone; }
    }

    public string DeviceOSVersion
    {
        get { return SystemInfo.operatingSystem; }
    }

    public string Referrer
    {
        get { return string.Empty; }
    }

    public string UniqueID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public IEnumerable<string> GetPreferredLanguages()
    {
        return new[] { CultureInfo.CurrentUICulture.Name };
    }

    public void ShowSpinner()
    {
        System.Console.WriteLine("Spinner: shown");
    }

    public void HideSpinner()
    {
        System.Console.WriteLine("Spinner: hidden");
    }

    public void RateThisApp(string appIdentifier, string title, string message)
    {
        OpenAppInStore(appIdentifier);
    }

    public void OpenAppInStore(string appId)
    {
        Application.OpenURL("market://details?id=" + appId);
    }

    public bool IsAppInstalled(string appId)
    {
        return false;
    }
}
