/*
 * Computes an HMAC with SHA-256 over a message, using a key fixed at construction.
 */
using System;

namespace IXBERO.Core.Crypto
{
    public class HmacSha256
    {
        private const int BlockSize = 64;

        private byte[] _key;

        public HmacSha256(byte[] key)
        {
            // The key is normalized to one 64-byte block. A longer key is replaced by its 32-byte
            // hash, and a shorter one is copied and zero-padded, e.g. a 20-byte key leaves bytes
            // 20 to 63 as zero.
            _key = new byte[BlockSize];

            if (key.Length > BlockSize)
            {
                var hash = Sha256.HashBytes(key);
                hash.CopyTo(_key, 0);
            }
            else
            {
                Array.Copy(key, _key, key.Length);
            }
        }

        public byte[] ComputeHash(byte[] message)
        {
            byte[] keyIpad = new byte[BlockSize];
            Array.Copy(_key, keyIpad, BlockSize);

            byte[] keyOpad = new byte[BlockSize];
            Array.Copy(_key, keyOpad, BlockSize);

            for (int i = 0; i < BlockSize; i++)
            {
                keyOpad[i] = (byte)(keyOpad[i] ^ 0x5c);
                keyIpad[i] = (byte)(keyIpad[i] ^ 0x36);
            }

            // The inner hash runs over the 0x36-masked key and the message; the outer hash runs
            // over the 0x5c-masked key and that inner result.
            var result = Sha256.HashBytes(keyOpad, Sha256.HashBytes(keyIpad, message));
            var resultArray = new byte[result.Count];
            result.CopyTo(resultArray, 0);
            return resultArray;
        }
    }
}
