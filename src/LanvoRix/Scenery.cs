namespace LanvoRix
{
    /// <summary>
    /// Rocks and trees on free land; a building the player can only demolish.
    /// </summary>
    public class Scenery : Building
    {
        /// <summary>
        /// A tile put down as a preview makes this a preview building, so that placing it starts
        /// construction (Building.OnGridTileStatusChanged).
        /// </summary>
        protected override void OnGridTileStatusChanged(GridTile.Status oldStatus)
        {
            if (Tile.status == GridTile.Status.Preview)
            {
                state = BuildingState.Preview;
            }
            base.OnGridTileStatusChanged(oldStatus);
        }
    }
}
