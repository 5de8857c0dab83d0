using System.Collections.Generic;

namespace Torlatec.Common
{
    public static class StringNoCaseCompare
    {
        /// <summary>
        /// Compares texts without regard to case, the same in every culture.
        /// </summary>
        public static IEqualityComparer<string> GetCompare()
        {
            return System.StringComparer.InvariantCultureIgnoreCase;
        }
    }

    /// <summary>
    /// Guesses the encoding of a text file from its first bytes.
    /// </summary>
    public static class ANSICodePage
    {
        /// <summary>
        /// A UTF-16 byte order mark.
        /// </summary>
        public static bool IsUnicode(byte[] buf, int offset, int len)
        {
            return len >= 2 && ((buf[offset] == 0xFF && buf[offset + 1] == 0xFE) || (buf[offset] == 0xFE && buf[offset + 1] == 0xFF));
        }

        /// <summary>
        /// A UTF-8 byte order mark, or bytes above 127 that all form valid UTF-8 sequences. Plain
        /// ASCII gives false, so it is read with the default code page.
        /// </summary>
        public static bool IsUTF8(byte[] buf, int offset, int len)
        {
            if (len >= 3 && buf[offset] == 0xEF && buf[offset + 1] == 0xBB && buf[offset + 2] == 0xBF)
                return true;
            bool multi = false;
            int end = offset + len;
            for (int i = offset; i < end; i++)
            {
                int b = buf[i];
                if (b < 0x80)
                    continue;
                int follow;
                if ((b & 0xE0) == 0xC0) follow = 1;
                else if ((b & 0xF0) == 0xE0) follow = 2;
                else if ((b & 0xF8) == 0xF0) follow = 3;
                else return false;
                // A sequence cut off by the end of the buffer is not held against the text.
                for (int j = 1; j <= follow; j++)
                {
                    if (i + j >= end)
                        return multi;
                    if ((buf[i + j] & 0xC0) != 0x80)
                        return false;
                }
                i += follow;
                multi = true;
            }
            return multi;
        }
    }
}
