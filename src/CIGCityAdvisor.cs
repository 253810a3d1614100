using System;
using IXBERO.Core;

/// <summary>
/// The city advisor's hints, opened from the HUD.
/// </summary>
public class CIGCityAdvisor : SingletonMonobehaviour<CIGCityAdvisor>
{
    public void Show()
    {
        throw new NotImplementedException();
    }
}
