using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// An object that Storage keeps as itself: it is saved as its type name and ToStorage(), and
    /// loaded by its parameterless constructor followed by FromStorage.
    /// </summary>
    public interface IStorable
    {
        void FromStorage(IDictionary<string, object> dict);

        IDictionary<string, object> ToStorage();
    }
}
