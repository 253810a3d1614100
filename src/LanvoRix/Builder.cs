using System;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Places tiles on the island grid (island.builder). A building is placed with BeginBuild or
    /// BeginMove, UpdateBuild (flip), CanBuild and then FinishBuild or CancelBuild; roads with
    /// BeginRoad, UpdateRoad per cell and then FinishRoad or CancelRoad; BuildAt places a tile
    /// at once and DestroyTile removes one. A tile's index is its far corner: its footprint
    /// reaches back toward lower u and v.
    /// </summary>
    public class Builder : MonoBehaviour
    {
        /// <summary>
        /// Whether roads are shown as occupied cells on the overlay instead of as roads.
        /// </summary>
        public bool roadsHidden;

        private bool _tilesHidden;

        /// <summary>
        /// The tile being placed or moved.
        /// </summary>
        public GridTile currentTile { get; private set; }

        /// <summary>
        /// True between a BeginBuild or BeginMove that found a tile to place and its finish or
        /// cancel.
        /// </summary>
        public bool isBuilding { get; private set; }

        /// <summary>
        /// True between BeginRoad and FinishRoad or CancelRoad.
        /// </summary>
        public bool isBuildingRoad { get; private set; }

        /// <summary>
        /// Whether all tiles but roads are hidden, so the overlay shows the cells under them.
        /// </summary>
        public virtual bool tilesHidden
        {
            get { return _tilesHidden; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Rebuilds the saved city: each tile in the grid's SavedTiles is made again from the
        /// prefab of that name (island.gameobjectManager) at its index, and loads its saved state
        /// at once, so the city is whole before the other scripts start.
        /// </summary>
        protected virtual void Start()
        {
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            grid.StartImport();
            foreach (object saved in grid.SavedTiles)
            {
                Dictionary<string, object> entry = (Dictionary<string, object>)saved;
                string prefabName = (string)entry["prefab"];
                GameObject prefab = island.gameobjectManager.GetPrefabWithName(prefabName);
                if (prefab == null || prefab.GetComponent<GridTile>() == null)
                {
                    Debug.LogWarning(string.Format("Builder: no tile prefab named {0}; the saved tile is dropped", prefabName));
                    continue;
                }
                object key;
                entry.TryGetValue("key", out key);
                GridTile tile = Place(prefab, new GridIndex((int)entry["u"], (int)entry["v"]), (bool)entry["mirrored"], key as string ?? NewKey());
                Serializing serializing = tile.GetComponent<Serializing>();
                if (serializing != null)
                {
                    serializing.Deserialize();
                }
            }
            grid.FinishImport();
        }

        /// <summary>
        /// Starts placing a new tile made from the prefab.
        /// </summary>
        public void BeginBuild(GameObject prefab)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts moving a placed building; its tile's status becomes Moving.
        /// </summary>
        public void BeginMove(GameObject building)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sets whether the tile being placed is mirrored.
        /// </summary>
        public void UpdateBuild(bool mirrored)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether the tile being placed may be built where it is now.
        /// </summary>
        public bool CanBuild()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Places the tile being built or moved; returns it, or null when it could not be placed.
        /// </summary>
        public GridTile FinishBuild()
        {
            throw new NotImplementedException();
        }

        public void CancelBuild()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts laying roads made from the prefab.
        /// </summary>
        public void BeginRoad(GameObject road)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Adds a road piece at the index; the caller skips indices outside the grid and cells
        /// that already hold a tile.
        /// </summary>
        public void UpdateRoad(GridIndex index)
        {
            throw new NotImplementedException();
        }

        public void FinishRoad()
        {
            throw new NotImplementedException();
        }

        public void CancelRoad()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the prefab at the index at once; a forced build skips the lock and type checks
        /// and removes what is in the way. Returns the tile, or null when it could not be built.
        /// </summary>
        public GridTile BuildAt(GameObject prefab, GridIndex index, bool mirrored, bool forced)
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            GridTile prefabTile = prefab.GetComponent<GridTile>();
            if (prefabTile == null)
            {
                Debug.LogError(string.Format("Builder: {0} has no GridTile", prefab.name));
                return null;
            }
            if (!CanBuildTile(prefabTile, grid, index, mirrored, forced, false))
            {
                return null;
            }
            // Placed as a preview first, so a building starts its construction and saves itself
            // under the new key.
            GridTile tile = Place(prefab, index, mirrored, NewKey(), true);
            if (tile.GetComponent<Road>() != null)
            {
                RoadsChanged(grid.GetNeighbourTiles(tile), tile);
            }
            grid.SaveTiles();
            return tile;
        }

        /// <summary>
        /// Removes the tile from the grid and destroys its object, with its saved state.
        /// </summary>
        public void DestroyTile(GridTile tile)
        {
            if (tile == null)
            {
                return;
            }
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            GridIndex index = tile.index;
            GridSize size = Footprint(tile.size, tile.mirrored);
            Road road = tile.GetComponent<Road>();
            if (!index.isInvalid && island.vehicleManager != null)
            {
                if (road != null)
                {
                    island.vehicleManager.WillDestroyRoadAt(index, road);
                }
                island.vehicleManager.WillDestroyTileAt(index, tile);
            }
            List<GridTile> neighbours = new List<GridTile>();
            if (!index.isInvalid)
            {
                if (road != null)
                {
                    neighbours = grid.GetNeighbourTiles(tile);
                }
                for (int v = index.v; v > index.v - size.v; --v)
                {
                    for (int u = index.u; u > index.u - size.u; --u)
                    {
                        GridElement element = grid[u, v];
                        if (element != null && element.Tile == tile)
                        {
                            element.Tile = null;
                        }
                    }
                }
            }
            tile.element = null;
            Serializing serializing = tile.GetComponent<Serializing>();
            if (serializing != null && !string.IsNullOrEmpty(serializing.key))
            {
                Storage.Get(StorageLifecycle.Game).GetDictionary("Serializing").Remove(serializing.key);
            }
            Destroy(tile.gameObject);
            DidDestroyTile(tile, index, size);
            grid.SaveTiles();
            RoadsChanged(neighbours, tile);
        }

        /// <summary>
        /// Makes the prefab's object under the island with its far corner at the index: it covers
        /// its footprint's cells, stands at the footprint's centre with the index's depth, has
        /// status Created and, when it has a Serializing, that key.
        /// </summary>
        private GridTile Place(GameObject prefab, GridIndex index, bool mirrored, string key, bool preview = false)
        {
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            GameObject instance = Instantiate(prefab);
            // Named as its prefab: the name finds the prefab again on load and counts the building.
            instance.name = prefab.name;
            instance.transform.SetParent(grid.transform);
            GridTile tile = instance.GetComponent<GridTile>();
            GridSize size = Footprint(tile.size, mirrored);
            tile.mirrored = mirrored;
            tile.element = grid[index];
            for (int v = index.v; v > index.v - size.v; --v)
            {
                for (int u = index.u; u > index.u - size.u; --u)
                {
                    grid[u, v].Tile = tile;
                }
            }
            Vector2 position = grid.GetPositionForGridPoint(new GridPoint(index.u + 1 - size.u / 2f, index.v + 1 - size.v / 2f));
            instance.transform.localPosition = new Vector3(position.x, position.y, grid.GetZForGridIndex(index));
            Serializing serializing = instance.GetComponent<Serializing>();
            if (serializing != null)
            {
                serializing.key = key;
            }
            if (preview)
            {
                tile.status = GridTile.Status.Preview;
            }
            tile.status = GridTile.Status.Created;
            DidBuildTile(tile, index, size, mirrored);
            if (island.vehicleManager != null)
            {
                Road road = tile.GetComponent<Road>();
                if (road != null)
                {
                    island.vehicleManager.DidBuildRoadAt(index, road);
                }
                island.vehicleManager.DidBuildTileAt(index, tile);
            }
            return tile;
        }

        /// <summary>
        /// Tells the buildings among the neighbours of a road that was built or removed.
        /// </summary>
        private static void RoadsChanged(List<GridTile> neighbours, GridTile road)
        {
            foreach (GridTile neighbour in neighbours)
            {
                Building building = neighbour.GetComponent<Building>();
                if (building != null)
                {
                    building.OnAdjacentRoadsChanged(road);
                }
            }
        }

        /// <summary>
        /// A Serializing key no other tile has.
        /// </summary>
        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The cells a tile covers: its size, swapped when mirrored.
        /// </summary>
        private static GridSize Footprint(GridSize size, bool mirrored)
        {
            return mirrored ? new GridSize(size.v, size.u) : size;
        }

        /// <summary>
        /// Called after a tile was placed at the index.
        /// </summary>
        protected virtual void DidBuildTile(GridTile tile, GridIndex index, GridSize size, bool mirrored)
        {
        }

        /// <summary>
        /// Called after a tile was removed from the index (invalid when it had none).
        /// </summary>
        protected virtual void DidDestroyTile(GridTile tile, GridIndex index, GridSize size)
        {
        }

        /// <summary>
        /// Whether the tile may cover the element: the element has the type the tile needs.
        /// </summary>
        protected virtual bool CanBuildTileOnElement(GridTile tile, IsometricGrid grid, GridElement element, bool suggestion)
        {
            return element.Type == tile.requiredGridType;
        }

        /// <summary>
        /// Whether the tile may be built with its far corner at the index.
        /// </summary>
        protected virtual bool CanBuildTile(GridTile tile, IsometricGrid grid, GridIndex index, bool mirrored, bool forced, bool suggestion)
        {
            throw new NotImplementedException();
        }
    }
}
