namespace IXBERO.Storage
{
    /// <summary>
    /// How long stored values live: Game until a new game starts, Player for the player's settings
    /// and identity, Forever for the install (kept across new games). Each has its own file.
    /// </summary>
    public enum StorageLifecycle
    {
        Game,
        Player,
        Forever
    }
}
