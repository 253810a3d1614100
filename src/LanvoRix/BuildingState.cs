namespace LanvoRix
{
    /// <summary>
    /// Where a building is in its life. Saved as an int (Building.OnSerialize), so the order is fixed:
    /// a fresh component (a prefab, a shop item) is Available; a placed one goes Preview,
    /// Constructing, Normal, and from Normal to Moving or Demolishing.
    /// </summary>
    public enum BuildingState
    {
        Uninitialized,
        Available,
        Preview,
        Constructing,
        Normal,
        Moving,
        Demolishing
    }
}
