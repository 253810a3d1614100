namespace LanvoRix
{
    /// <summary>
    /// A side on the grid, clockwise: North is v - 1, East u + 1, South v + 1, West u - 1.
    /// The values 0..3 index per-direction arrays.
    /// </summary>
    public enum Direction
    {
        North,
        East,
        South,
        West
    }
}
