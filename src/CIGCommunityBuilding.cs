using System;
using LanvoRix;

/// <summary>
/// A service building (police, fire department, hospital, school...), bought for the happiness it
/// gives.
/// </summary>
public class CIGCommunityBuilding : CIGBuilding
{
    protected override decimal MaxFacilitiesConstructionGold
    {
        get { throw new NotImplementedException(); }
    }
}
