/*
 * Checks two HMAC-SHA256 implementations, the Cloud and the Core one, against the same key,
 * message and expected digest, so each must reproduce the expected bytes.
 */
using System;
using System.Text;
using Xunit;

namespace Game.Tests
{
    public class HmacSha256Tests
    {
        // RFC 4231 test cases 2 (short key) and 6 (key longer than a block).
        [Theory]
        [InlineData("4a656665", "what do ya want for nothing?", "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843")]
        [InlineData("aa*131", "Test Using Larger Than Block-Size Key - Hash Key First", "60e431591ee0b67f0d8a26aacbf5b77f8e0bc6213728c5140546040f0ee37f54")]
        public void MatchesPublishedVectors(string keyHex, string data, string expected)
        {
            // The marker "aa*131" stands for a 131-byte key filled with 0xaa, which the hex
            // decoding branch cannot express.
            byte[] key = keyHex == "aa*131" ? Repeat(0xaa, 131) : Convert.FromHexString(keyHex);
            byte[] message = Encoding.ASCII.GetBytes(data);

            // Convert.ToHexString returns uppercase hex, so the result is lowered before it is
            // compared with the lowercase expected digest.
            Assert.Equal(expected, Convert.ToHexString(new IXBERO.Cloud.Crypto.HmacSha256(key).ComputeHash(message)).ToLowerInvariant());
            Assert.Equal(expected, Convert.ToHexString(new IXBERO.Core.Crypto.HmacSha256(key).ComputeHash(message)).ToLowerInvariant());
        }

        static byte[] Repeat(byte value, int count)
        {
            var bytes = new byte[count];
            Array.Fill(bytes, value);
            return bytes;
        }
    }
}
