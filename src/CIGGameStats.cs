using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Census of the island: the building prefabs, the buildings placed and counts by prefab name.
/// Everything is read from the island (its grid and CityIsland's prefab lists) when asked; a
/// placed tile carries the name of its prefab, and a tile still being previewed is not counted.
/// </summary>
public class CIGGameStats : SingletonMonobehaviour<CIGGameStats>
{
    /// <summary>
    /// Every building prefab, placed or not.
    /// </summary>
    public List<CIGBuilding> AllBuildings
    {
        get
        {
            CityIsland city = CityIsland.Current(this);
            List<CIGBuilding> buildings = new List<CIGBuilding>();
            buildings.AddRange(city.power);
            buildings.AddRange(city.decoration);
            buildings.AddRange(city.residential);
            buildings.AddRange(city.community);
            buildings.AddRange(city.commercial);
            return buildings;
        }
    }

    /// <summary>
    /// The buildings placed on the island.
    /// </summary>
    public List<Building> BuildingsBuilt
    {
        get
        {
            List<Building> buildings = new List<Building>();
            foreach (GridTile tile in PlacedTiles())
            {
                Building building = tile.GetComponent<Building>();
                if (building != null)
                {
                    buildings.Add(building);
                }
            }
            return buildings;
        }
    }

    public CIGCommercialBuilding[] CommercialBuildings
    {
        get
        {
            List<CIGCommercialBuilding> buildings = new List<CIGCommercialBuilding>();
            foreach (Building building in BuildingsBuilt)
            {
                if (building is CIGCommercialBuilding)
                {
                    buildings.Add((CIGCommercialBuilding)building);
                }
            }
            return buildings.ToArray();
        }
    }

    /// <summary>
    /// The unlocked cells that are land (not water).
    /// </summary>
    public int NumberOfUnlockedLandElements
    {
        get
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            GridSize size = grid.Size;
            int count = 0;
            for (int u = 0; u < size.u; u++)
            {
                for (int v = 0; v < size.v; v++)
                {
                    GridElement element = grid[u, v];
                    if (element != null && element.Unlocked && element.Type > 0)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// How many objects with this prefab name are placed; also counts roads ("Road") and rivers
    /// ("River").
    /// </summary>
    public int NumberOf(string prefabName)
    {
        int count = 0;
        foreach (GridTile tile in PlacedTiles())
        {
            if (tile.name == prefabName)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// True while the shop should mark the building as new: it unlocks at the player's level and
    /// none has been placed yet.
    /// </summary>
    public bool IsNewBuilding(string cachedName)
    {
        IsometricIsland island = IsometricIsland.Current(this);
        UnityEngine.GameObject prefab = island.gameobjectManager.GetPrefabWithName(cachedName);
        CIGBuilding building = prefab != null ? prefab.GetComponent<CIGBuilding>() : null;
        return building != null && building.unlockLevel == island.gameState.Level && NumberOf(cachedName) == 0;
    }

    private List<GridTile> PlacedTiles()
    {
        List<GridTile> tiles = new List<GridTile>();
        foreach (GridTile tile in IsometricIsland.Current(this).grid.Tiles)
        {
            if (tile.status != GridTile.Status.Preview)
            {
                tiles.Add(tile);
            }
        }
        return tiles;
    }
}
