namespace IXBERO.Core
{
    /// <summary>
    /// Handed to the rating request manager; no member is used yet.
    /// </summary>
    public class Messenger
    {
    }
}
