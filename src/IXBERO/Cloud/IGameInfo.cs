namespace IXBERO.Cloud
{
    /// <summary>
    /// What a friend's record says about one game they play.
    /// </summary>
    public interface IGameInfo
    {
    }
}
