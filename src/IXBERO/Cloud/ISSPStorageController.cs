namespace IXBERO.Cloud
{
    /// <summary>
    /// Gives the named storage blocks of the current player.
    /// </summary>
    public interface ISSPStorageController
    {
        SSPStorage Get(string key);
    }
}
