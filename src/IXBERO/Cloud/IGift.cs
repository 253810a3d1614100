using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A gift sent between friends; ToStorage gives the message data it travels in.
    /// </summary>
    public interface IGift
    {
        string GiftId { get; }

        IDictionary<string, object> ToStorage();
    }
}
