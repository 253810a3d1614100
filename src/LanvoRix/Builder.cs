using System;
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

        protected virtual void Start()
        {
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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the tile from the grid and destroys its object.
        /// </summary>
        public void DestroyTile(GridTile tile)
        {
            throw new NotImplementedException();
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
