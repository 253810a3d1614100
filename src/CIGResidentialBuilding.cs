using System;
using LanvoRix;

/// <summary>
/// A house: it gives the city housing and people.
/// </summary>
public class CIGResidentialBuilding : CIGBuilding
{
    protected override decimal MaxFacilitiesConstructionGold
    {
        get { throw new NotImplementedException(); }
    }
}
