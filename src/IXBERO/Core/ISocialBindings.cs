namespace IXBERO.Core
{
    /// <summary>
    /// The platform's social features; no member is used yet.
    /// </summary>
    public interface ISocialBindings
    {
    }
}
