namespace LanvoRix
{
    /// <summary>
    /// Rocks and trees on free land; a building the player can only demolish.
    /// </summary>
    public class Scenery : Building
    {
    }
}
