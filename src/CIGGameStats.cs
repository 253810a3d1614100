using System;
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Census of the island: the building prefabs, the buildings placed and counts by prefab name.
/// </summary>
public class CIGGameStats : SingletonMonobehaviour<CIGGameStats>
{
    /// <summary>
    /// Every building prefab, placed or not.
    /// </summary>
    public List<CIGBuilding> AllBuildings
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// The buildings placed on the island.
    /// </summary>
    public List<Building> BuildingsBuilt
    {
        get { throw new NotImplementedException(); }
    }

    public CIGCommercialBuilding[] CommercialBuildings
    {
        get { throw new NotImplementedException(); }
    }

    public int NumberOfUnlockedLandElements
    {
        get { throw new NotImplementedException(); }
    }

    /// <summary>
    /// How many objects with this prefab name are placed; also counts roads ("Road") and rivers
    /// ("River").
    /// </summary>
    public int NumberOf(string prefabName)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// True while the shop should mark the building as new.
    /// </summary>
    public bool IsNewBuilding(string cachedName)
    {
        throw new NotImplementedException();
    }
}
