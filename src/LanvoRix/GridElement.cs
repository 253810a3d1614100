using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// One cell of an IsometricGrid: its terrain type (see IsometricGridTileType) and the tile
    /// standing on it, if any.
    /// </summary>
    public class GridElement
    {
        public GridElement(IsometricGrid grid, GridIndex index, int type)
        {
            Grid = grid;
            Index = index;
            Type = type;
        }

        public IsometricGrid Grid { get; private set; }

        public GridIndex Index { get; private set; }

        public int Type { get; private set; }

        /// <summary>
        /// The tile covering this cell, or null.
        /// </summary>
        public GridTile Tile { get; set; }

        /// <summary>
        /// The overlay tint of this cell.
        /// </summary>
        public Color Color { get; set; }

        public bool Unlocked { get; set; }
    }
}
