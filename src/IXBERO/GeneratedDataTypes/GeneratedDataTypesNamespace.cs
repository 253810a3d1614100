namespace IXBERO.GeneratedDataTypes
{
    /// <summary>
    /// Only makes this namespace exist for the files that import it; nothing in it is used.
    /// </summary>
    internal static class GeneratedDataTypesNamespace
    {
    }
}
