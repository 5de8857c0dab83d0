using System;

namespace Torlatec.Common
{
    /// <summary>
    /// Scrambles a reply with the key the client chose at login. Each byte is XOR'ed with a
    /// keystream from a xorshift generator seeded by the key, so Encrypt and Decrypt are the same
    /// operation and the length stays. Key 0 marks an internal call and leaves the bytes as they
    /// are.
    /// </summary>
    public static class Encryption
    {
        public static byte[] Encrypt(byte[] buf, int key)
        {
            if (buf == null)
                return null;
            var res = (byte[])buf.Clone();
            if (key == 0)
                return res;
            uint state = (uint)key;
            for (int i = 0; i < res.Length; i++)
            {
                state ^= state << 13;
                state ^= state >> 17;
                state ^= state << 5;
                res[i] ^= (byte)(state >> 11);
            }
            return res;
        }

        public static byte[] Decrypt(byte[] buf, int key)
        {
            return Encrypt(buf, key);
        }
    }
}
