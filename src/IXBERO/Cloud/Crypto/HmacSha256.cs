/*
 * Computes HMAC-SHA256 over a message with a key fixed at construction. The constructor normalises
 * the key to one 64-byte block, and ComputeHash derives inner and outer padded keys from it and
 * runs two SHA-256 passes through Sha256.HashBytes.
 */
using System;
using System.Collections.Generic;

namespace IXBERO.Cloud.Crypto
{
    public class HmacSha256
    {
        public HmacSha256(byte[] key)
        {
            // The block starts zero-filled, so a shorter key ends up right-padded with zeros; a
            // 20-byte key leaves bytes 20 to 63 as zero.
            _key = new byte[BlockSize];
            // A key of exactly 64 bytes is copied as is; only longer keys are hashed first, and
            // the 32-byte digest then fills the first half of the block.
            if (key.Length > BlockSize) 
            {
                System.Collections.ObjectModel.ReadOnlyCollection<byte> temp_key = Sha256.HashBytes(key);
                temp_key.CopyTo(_key, 0);
            }
            else
            {
                Array.Copy(key, _key, key.Length);
            }
        }

        public byte[] ComputeHash(byte[] message)
        {
            // Setup
            const byte iPad = 0x36;
            const byte oPad = 0x5c;

            // Inner key
            byte[] innerKey = new byte[BlockSize];
            Array.Copy(_key, innerKey, BlockSize);

            // Outer key
            byte[] outerKey = new byte[BlockSize];
            Array.Copy(_key, outerKey, BlockSize);

            // Xor pads with key
            for (int i = 0; i < BlockSize; ++i)
            {
                outerKey[i] = (byte)(outerKey[i] ^ oPad);
                innerKey[i] = (byte)(innerKey[i] ^ iPad);
            }

            System.Collections.ObjectModel.ReadOnlyCollection<byte> hashCombinedInner = Sha256.HashBytes(innerKey, message);

            System.Collections.ObjectModel.ReadOnlyCollection<byte> hashCombinedOuter = Sha256.HashBytes(outerKey, hashCombinedInner);
            byte[] result = new byte[hashCombinedOuter.Count];
            hashCombinedOuter.CopyTo(result, 0);
            return result;
        }

        private const int BlockSize = 64;
        private byte[] _key;
    }
}
