namespace IXBERO.Cloud
{
    /// <summary>
    /// A friend's data for one game (see Friend.GameData).
    /// </summary>
    public class GameInfo : IGameInfo
    {
    }
}
