namespace LanvoRix
{
    /// <summary>
    /// Terrain types of grid elements (GridElement.Type). The builder's rules name the others by
    /// value: 0 is water, 1 road land, above 1 building land, below 0 outside the island.
    /// </summary>
    public static class IsometricGridTileType
    {
        /// <summary>
        /// Free building land; scenery is scattered on it.
        /// </summary>
        public const int Space = 2;
    }
}
