namespace LanvoRix
{
    /// <summary>
    /// The network a road piece belongs to. The values are the road type flags VehicleManager counts
    /// vehicles by (1 road, 2 walkway, 4 river, 8 rail).
    /// </summary>
    public enum ROADTYPE
    {
        ROAD = 1,
        WALKWAY = 2,
        RIVER = 4,
        RAILROAD = 8
    }
}
