using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace IXBERO
{
    /// <summary>
    /// SHA-256 digests, handed out read-only. The two-part form hashes the concatenation of both
    /// inputs, as an HMAC needs for its pad block and message.
    /// </summary>
    public static class Sha256
    {
        public static ReadOnlyCollection<byte> HashBytes(byte[] data)
        {
            return new ReadOnlyCollection<byte>(SHA256.HashData(data));
        }

        public static ReadOnlyCollection<byte> HashBytes(byte[] first, IEnumerable<byte> second)
        {
            List<byte> bytes = new List<byte>(first);
            bytes.AddRange(second);
            return HashBytes(bytes.ToArray());
        }
    }
}
