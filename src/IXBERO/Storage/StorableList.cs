using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// A list that Storage saves with its own type, so it loads back as the same (sub)class with
    /// each element stored as any other value.
    /// </summary>
    public class StorableList<T> : List<T>
    {
    }
}
