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

        private GridIndex _moveFrom;
        private bool _moveMirrored;
        private GameObject _roadPrefab;

        /// <summary>
        /// The road pieces laid since BeginRoad, not yet on the grid.
        /// </summary>
        private readonly List<GridTile> _roads = new List<GridTile>();

        /// <summary>
        /// Whether all tiles but roads are hidden, so the overlay shows the cells under them.
        /// </summary>
        public virtual bool tilesHidden
        {
            get { return _tilesHidden; }
            set
            {
                _tilesHidden = value;
                foreach (GridTile tile in IsometricIsland.Current(this).grid.Tiles)
                {
                    tile.hidden = value && tile.GetComponent<Road>() == null;
                }
            }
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
        /// Starts placing a new tile made from the prefab: a preview at the buildable index
        /// nearest the middle of the view, or there when no index is buildable.
        /// </summary>
        public void BeginBuild(GameObject prefab)
        {
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            GridTile prefabTile = prefab.GetComponent<GridTile>();
            if (prefabTile == null)
            {
                Debug.LogError(string.Format("Builder: {0} has no GridTile", prefab.name));
                return;
            }
            GridIndex middle = new GridIndex(grid.Size.u / 2, grid.Size.v / 2);
            if (island.islandCamera != null)
            {
                Vector3 seenAt = island.islandCamera.transform.position;
                Vector3 origin = grid.transform.position;
                GridIndex seen = new GridIndex(grid.GetGridPointForPosition(new Vector2(seenAt.x - origin.x, seenAt.y - origin.y)));
                if (grid[seen] != null)
                {
                    middle = seen;
                }
            }
            GridIndex best = middle;
            int bestDistance = int.MaxValue;
            for (int v = 0; v < grid.Size.v; ++v)
            {
                for (int u = 0; u < grid.Size.u; ++u)
                {
                    int distance = Math.Abs(u - middle.u) + Math.Abs(v - middle.v);
                    if (distance < bestDistance && CanBuildTile(prefabTile, grid, new GridIndex(u, v), false, false, true))
                    {
                        best = new GridIndex(u, v);
                        bestDistance = distance;
                    }
                }
            }
            GameObject instance = Instantiate(prefab);
            instance.name = prefab.name;
            instance.transform.SetParent(grid.transform);
            currentTile = instance.GetComponent<GridTile>();
            Show(currentTile, best, false);
            currentTile.status = GridTile.Status.Preview;
            isBuilding = true;
        }

        /// <summary>
        /// Starts moving a placed building; its tile's status becomes Moving.
        /// </summary>
        public void BeginMove(GameObject building)
        {
            currentTile = building.GetComponent<GridTile>();
            _moveFrom = currentTile.index;
            _moveMirrored = currentTile.mirrored;
            Vacate(currentTile);
            currentTile.status = GridTile.Status.Moving;
            isBuilding = true;
        }

        /// <summary>
        /// Sets whether the tile being placed is mirrored.
        /// </summary>
        public void UpdateBuild(bool mirrored)
        {
            Show(currentTile, currentTile.index, mirrored);
        }

        /// <summary>
        /// Moves the tile being placed so that its far corner is at the index.
        /// </summary>
        public void UpdateBuild(GridIndex index)
        {
            if (IsometricIsland.Current(this).grid[index] != null)
            {
                Show(currentTile, index, currentTile.mirrored);
            }
        }

        /// <summary>
        /// Whether the tile being placed may be built where it is now.
        /// </summary>
        public bool CanBuild()
        {
            return isBuilding && CanBuildTile(currentTile, IsometricIsland.Current(this).grid, currentTile.index, currentTile.mirrored, false, false);
        }

        /// <summary>
        /// Places the tile being built or moved; returns it, or null when it could not be placed.
        /// </summary>
        public GridTile FinishBuild()
        {
            if (!CanBuild())
            {
                return null;
            }
            GridTile tile = currentTile;
            Occupy(tile);
            Serializing serializing = tile.GetComponent<Serializing>();
            if (serializing != null && string.IsNullOrEmpty(serializing.key))
            {
                serializing.key = NewKey();
            }
            isBuilding = false;
            currentTile = null;
            tile.status = GridTile.Status.Created;
            IsometricIsland.Current(this).grid.SaveTiles();
            return tile;
        }

        /// <summary>
        /// Drops a new tile; a moved one goes back where it was.
        /// </summary>
        public void CancelBuild()
        {
            GridTile tile = currentTile;
            isBuilding = false;
            currentTile = null;
            if (tile.status == GridTile.Status.Moving)
            {
                Show(tile, _moveFrom, _moveMirrored);
                Occupy(tile);
                tile.status = GridTile.Status.Created;
            }
            else
            {
                Destroy(tile.gameObject);
            }
        }

        /// <summary>
        /// Starts laying roads made from the prefab.
        /// </summary>
        public void BeginRoad(GameObject road)
        {
            _roadPrefab = road;
            isBuildingRoad = true;
            VehicleManager vehicles = IsometricIsland.Current(this).vehicleManager;
            if (vehicles != null)
            {
                vehicles.WillBeginBuildingRoads((int)road.GetComponent<Road>().type);
            }
        }

        /// <summary>
        /// Adds a road piece at the index; the caller skips indices outside the grid and cells
        /// that already hold a tile. The piece is a preview until FinishRoad.
        /// </summary>
        public void UpdateRoad(GridIndex index)
        {
            if (_roads.Exists(road => road.index == index))
            {
                return;
            }
            GameObject instance = Instantiate(_roadPrefab);
            instance.name = _roadPrefab.name;
            instance.transform.SetParent(IsometricIsland.Current(this).grid.transform);
            currentTile = instance.GetComponent<GridTile>();
            Show(currentTile, index, false);
            currentTile.status = GridTile.Status.Preview;
            _roads.Add(currentTile);
        }

        /// <summary>
        /// Places each laid piece that the rules allow on its cell (CanBuildTileOnElement, so
        /// a road may bridge water) and drops the others.
        /// </summary>
        public void FinishRoad()
        {
            IsometricIsland island = IsometricIsland.Current(this);
            IsometricGrid grid = island.grid;
            grid.StartImport();
            foreach (GridTile road in _roads)
            {
                GridElement element = road.element;
                if (element.Tile == null && CanBuildTileOnElement(road, grid, element, false))
                {
                    Occupy(road);
                    road.status = GridTile.Status.Created;
                    RoadsChanged(grid.GetNeighbourTiles(road), road);
                    grid.SaveTiles();
                }
                else
                {
                    Destroy(road.gameObject);
                }
            }
            grid.FinishImport();
            EndRoad();
        }

        public void CancelRoad()
        {
            foreach (GridTile road in _roads)
            {
                Destroy(road.gameObject);
            }
            EndRoad();
        }

        private void EndRoad()
        {
            _roads.Clear();
            currentTile = null;
            isBuildingRoad = false;
            VehicleManager vehicles = IsometricIsland.Current(this).vehicleManager;
            if (vehicles != null)
            {
                vehicles.DidFinishBuildingRoads((int)_roadPrefab.GetComponent<Road>().type);
            }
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
            if (!index.isInvalid && road != null)
            {
                neighbours = grid.GetNeighbourTiles(tile);
            }
            Vacate(tile);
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
            GameObject instance = Instantiate(prefab);
            // Named as its prefab: the name finds the prefab again on load and counts the building.
            instance.name = prefab.name;
            instance.transform.SetParent(island.grid.transform);
            GridTile tile = instance.GetComponent<GridTile>();
            Show(tile, index, mirrored);
            Occupy(tile);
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
            return tile;
        }

        /// <summary>
        /// Puts the tile with its far corner at the index, at the footprint's centre with the
        /// index's depth, without taking the cells.
        /// </summary>
        private void Show(GridTile tile, GridIndex index, bool mirrored)
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            GridSize size = Footprint(tile.size, mirrored);
            tile.mirrored = mirrored;
            tile.element = grid[index];
            Vector2 position = grid.GetPositionForGridPoint(new GridPoint(index.u + 1 - size.u / 2f, index.v + 1 - size.v / 2f));
            tile.transform.localPosition = new Vector3(position.x, position.y, grid.GetZForGridIndex(index));
        }

        /// <summary>
        /// The tile takes the cells of its footprint, and the builder and vehicles are told.
        /// </summary>
        private void Occupy(GridTile tile)
        {
            IsometricIsland island = IsometricIsland.Current(this);
            GridIndex index = tile.index;
            GridSize size = Footprint(tile.size, tile.mirrored);
            for (int v = index.v; v > index.v - size.v; --v)
            {
                for (int u = index.u; u > index.u - size.u; --u)
                {
                    island.grid[u, v].Tile = tile;
                }
            }
            tile.hidden = tilesHidden && tile.GetComponent<Road>() == null;
            DidBuildTile(tile, index, size, tile.mirrored);
            if (island.vehicleManager != null)
            {
                Road road = tile.GetComponent<Road>();
                if (road != null)
                {
                    island.vehicleManager.DidBuildRoadAt(index, road);
                }
                island.vehicleManager.DidBuildTileAt(index, tile);
            }
        }

        /// <summary>
        /// Frees the cells the tile covers.
        /// </summary>
        private void Vacate(GridTile tile)
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            GridIndex index = tile.index;
            GridSize size = Footprint(tile.size, tile.mirrored);
            for (int v = index.v; v > index.v - size.v && !index.isInvalid; --v)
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
            GridSize size = Footprint(tile.size, mirrored);
            if (index.isInvalid || grid[index] == null || size.u > index.u + 1 || size.v > index.v + 1 || (mirrored && !tile.canMirror))
            {
                return false;
            }
            for (int v = index.v; v > index.v - size.v; --v)
            {
                for (int u = index.u; u > index.u - size.u; --u)
                {
                    GridElement element = grid[u, v];
                    if (element.Tile != null && forced)
                    {
                        DestroyTile(element.Tile);
                    }
                    else if (element.Tile != null || (!forced && !CanBuildTileOnElement(tile, grid, element, suggestion)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
