/*
 * Builds text in a pooled byte buffer that stores each UTF-16 char as two bytes, with
 * StringBuilder-style appends, edits, searches and number formatting. Instances come from Create,
 * which takes an object from a static ReuseList and an 85000-byte buffer from ReuseBuffer, and
 * they go back through Release or ToStringAndRelease. Init must run before the first Create. The
 * field pos holds the used length in bytes, so char i lives at bytes 2i and 2i+1, and every char
 * count or index is shifted by one bit. Writes go through SecureSize, which grows the buffer by
 * copying into a larger array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torlatec.Common.Utility
{
    public class StringBuilderReuse : IReuseClass<StringBuilderReuse>
    {
        /// <summary>
        /// Pool of spare instances. It stays null until Init runs, so Create fails with a
        /// NullReferenceException if Init was not called.
        /// </summary>
        static ReuseList<StringBuilderReuse> ObjectList;
        /// <summary>
        /// Backing store. Bytes beyond pos are leftover data and are not part of the text.
        /// </summary>
        byte[] buf;
        /// <summary>
        /// Used length in bytes, twice the char count. Methods that find it negative throw.
        /// </summary>
        int pos;
        /// <summary>
        /// Capacity in bytes that SecureSize compares against. It is set from buf.Length whenever a
        /// new buffer is assigned.
        /// </summary>
        int bufferLen;

        internal static void Init()
        {
            if (ObjectList == null)
                ObjectList = new ReuseList<StringBuilderReuse>();
        }

        public StringBuilderReuse()
        {
        }

        /// <summary>
        /// Size is in chars, so the buffer gets size * 2 bytes; for example, 100 chars gives 200
        /// bytes. Objects built this way are not taken from ObjectList.
        /// </summary>
        public StringBuilderReuse(int size)
        {
            buf = new byte[size << 1];
            bufferLen = (size << 1);
        }

        public void Clear()
        {
            // Only resets the length. The buffer and its capacity are kept for reuse.
            pos = 0;
        }

        public static StringBuilderReuse Create()
        {
            var obj = ObjectList.Create();
            // Uses a pooled buffer when ReuseBuffer.Get returns one, and otherwise allocates 85000
            // bytes. bufferLen is taken from the array actually obtained.
            obj.buf = ReuseBuffer.Get(85000, 3) ?? new byte[85000];
            obj.bufferLen = obj.buf.Length;
            return obj;
        }

        public static StringBuilderReuse Create(string Val)
        {
            var obj = StringBuilderReuse.Create();
            return obj.Append(Val);
        }

        /// <summary>
        /// Only shortens the text: Size must be below the current char count, otherwise nothing
        /// changes. For example, with length 10 (pos 20), Truncate(4) sets pos to 8, while
        /// Truncate(12) or Truncate(-1) leaves the length at 10.
        /// </summary>
        public StringBuilderReuse Truncate(int Size)
        {
            if (pos >= 0 && (Size >= 0 && Size < (pos >> 1)))
                pos = (Size << 1);
            return this;
        }

        public int Length { get { return this.pos >> 1; } set { Truncate(value); } }
        public char this[int index]
        {
            // Reads the two bytes at index*2, low byte first. The getter checks index only against
            // the array, not against Length.
            get { return (char)(this.buf[index << 1] + (this.buf[(index << 1) + 1] << 8)); }
            set
            {
                // Writes only inside the current length. An out-of-range index is ignored rather
                // than throwing.
                if (pos >= 0 && (index >= 0 && index < (pos >> 1)))
                {
                    index <<= 1;
                    this.buf[index] = (byte)value;
                    this.buf[index + 1] = (byte)(value >> 8);
                }
            }
        }

        public UniLinkedListNode<StringBuilderReuse> node { get; set; }

        /// <summary>
        /// Returns the buffer to ReuseBuffer and this object to ObjectList. buf is null afterwards,
        /// so the object must not be used again until Create hands it out with a new buffer.
        /// </summary>
        public void Release()
        {
            if (pos < 0)
                throw new Exception("Pos is negative =" + pos.ToString());
                
            ReuseBuffer.Release(buf, true);
            buf = null;
            pos = 0;
            bufferLen = 0;
            ObjectList.Release(this);
        }

        /// <summary>
        /// n is in bytes. The buffer grows only when pos + n would pass bufferLen.
        /// </summary>
        void SecureSize(int n)
        {
            if (pos < 0)
                throw new Exception("Pos is negative =" + pos.ToString());

            if (n + pos > bufferLen)
                _secureSize(n);
        }

        void _secureSize(int n)
        {
            if (pos < 0)
                throw new Exception("Pos is negative =" + pos.ToString());

            var oldbuf = this.buf;
            int size;
            var oldlen = bufferLen;
            // Below 100 MiB the new size is twice the old size plus n, and above it 1.5 times plus
            // n. For example, an 85000-byte buffer with n = 200 grows to 170200 bytes.
            if (oldlen < 100 * 1024 * 1024)
                size = (oldlen << 1) + n;
            else
                size = oldlen + (oldlen >> 1) + n;

            // Past 100 MiB the size is set to 121 MiB, or to pos + n if that is larger.
            if (size > (100 * 1024 * 1024))
                size = Math.Max(121 * 1024 * 1024, pos + n);

            // Small sizes get a plain array of at least 10000 bytes: a 20-byte buffer needing 30
            // more bytes computes size 70, so 10000 bytes are allocated. Larger sizes try
            // ReuseBuffer first.
            if (size < 85000)
                buf = new byte[Math.Max(size,10000)];
            else
                buf = ReuseBuffer.Get(size, 3) ?? new byte[size];
            bufferLen = buf.Length;
            if (oldbuf != null)
            {
                // Only the used bytes are carried over. An old buffer of 85000 bytes or more goes
                // back to ReuseBuffer, and smaller ones are simply dropped.
                Array.Copy(oldbuf, buf, Math.Min(pos, oldlen));
                if (oldbuf.Length >= 85000)
                    ReuseBuffer.Release(oldbuf, true);
            }
        }

        public StringBuilderReuse Clear(string Val)
        {
            this.pos = 0;
            return this.Append(Val);
        }

        public StringBuilderReuse AppendLine(string Val)
        {
            return this.Append(Val).AppendLine();
        }

        public StringBuilderReuse AppendLineConditional(string Val)
        {
            // The local pos shadows the field and remembers the length before Append. A newline is
            // added only if Val added text, so a null or empty Val adds nothing.
            int pos = this.pos;
            Append(Val);
            if (pos != this.pos)
                return AppendLine();
            return this;
        }

        public StringBuilderReuse AppendLine(char Val)
        {
            return Append(Val).AppendLine();
        }

        public StringBuilderReuse Append(string Val)
        {
            if (Val == null)
                return this;
            var Len = Val.Length;
            switch (Len)
            {
                case 0: return this;
                // A single char goes through Append(char), skipping the pinning below.
                case 1: return this.Append(Val[0]);
            }

            // Len << 1 converts chars to bytes before reserving space.
            SecureSize(Len << 1);

            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    fixed (char* cptr = Val)
                    {
                        // Writing starts at byte offset pos, and chars are copied whole through a
                        // char pointer.
                        byte* bptr = ptr + (this.pos);
                        char* cp = (char*)bptr;
                        for (int i = 0; i < Len; i++)
                            cp[i] = cptr[i];

                    }
                }
            }
            this.pos += (Len << 1);
            return this;
        }

        public StringBuilderReuse AppendMax(string Val, int MaxLen)
        {
            if (Val == null)
                return this;
            // Copies at most MaxLen chars of Val, and a negative MaxLen counts as 0, so nothing is
            // appended. For example, AppendMax("abcdef", 3) appends "abc".
            var Len = Math.Max(0, Math.Min(Val.Length, MaxLen));
            switch (Len)
            {
                case 0: return this;
                case 1: return this.Append(Val[0]);
            }

            SecureSize(Len << 1);

            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    fixed (char* cptr = Val)
                    {
                        byte* bptr = ptr + (this.pos);
                        char* cp = (char*)bptr;
                        for (var i = 0; i < Len; i++)
                            cp[i] = cptr[i];

                    }
                }
            }
            this.pos += (Len << 1);
            return this;
        }

        public StringBuilderReuse Append(char Val)
        {
            SecureSize(2);
            // Stores the low byte first, then the high byte.
            this.buf[this.pos] = (byte)Val;
            this.buf[this.pos + 1] = (byte)(Val >> 8);
            this.pos += 2;
            return this;
        }

        public StringBuilderReuse Append(char Val, int Size)
        {
            // A zero or negative count appends nothing. PadLeft and PadRight rely on this when Str
            // is already at least Size chars long.
            if (Size <= 0)
                return this;

            SecureSize(Size << 1);

            var p = this.pos;
            while (--Size >= 0)
            {
                this.buf[p] = (byte)Val;
                this.buf[p + 1] = (byte)(Val >> 8);
                p += 2;
            }
            this.pos = p;
            return this;
        }

        public StringBuilderReuse AppendLineConditional()
        {
            // Nothing is added to an empty builder or after an existing CR LF, so repeated calls
            // give at most one line break.
            if (this.pos == 0 || this.HasNewlineAtEnd)
                return this;
            return AppendLine();
        }

        public StringBuilderReuse AppendLine()
        {
            SecureSize(4);
            var b = this.buf;
            var p = this.pos;
            // Writes CR LF as the UTF-16 bytes 13,0 and 10,0, which is the pattern HasNewlineAtEnd
            // and RemoveLastNewline look for.
            b[p] = 13;
            b[p + 1] = 0;
            b[p + 2] = 10;
            b[p + 3] = 0;
            this.pos += 4;
            return this;
        }

        public StringBuilderReuse Append(StringBuilderReuse Val)
        {
            SecureSize(Val.pos);
            // Copies Val's used bytes verbatim and leaves Val unchanged.
            Array.Copy(Val.buf, 0, buf, this.pos, Val.pos);
            this.pos += Val.pos;
            return this;
        }

        public StringBuilderReuse Trim()
        {
            if (pos == 0)
                return this;

            // Exits early when neither the first nor the last char has a space in its low byte.
            // The loops below then compare whole chars.
            if (this.buf[0] != (byte)' ' && this.buf[this.pos - 2] != (byte)' ')
                return this;

            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;

                    int EndPos = (this.pos >> 1);
                    // Trailing spaces are found first, so an all-space text ends with EndPos 0 and
                    // the start loop does nothing. For example, "  ab " gives EndPos 4 and
                    // StartPos 2, so "ab" moves to the front and pos becomes 4.
                    while (EndPos > 0 && cp[EndPos - 1] == ' ')
                        EndPos--;

                    int StartPos = 0;
                    while (StartPos < EndPos && cp[StartPos] == ' ')
                        StartPos++;

                    if (StartPos > 0)
                        Array.Copy(this.buf, StartPos << 1, this.buf, 0, (EndPos - StartPos) << 1);
                    this.pos = (EndPos - StartPos) << 1;
                }
            }
            return this;
        }

        public StringBuilderReuse TrimRight()
        {
            // Removes only trailing spaces. An empty text, or one not ending in a space, is
            // returned as is.
            if (pos == 0  || this.buf[this.pos - 2] != (byte)' ')
                return this;

            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;

                    int EndPos = (this.pos >> 1);
                    while (EndPos > 0 && cp[EndPos - 1] == ' ')
                        EndPos--;

                    this.pos = (EndPos << 1);
                }
            }
            return this;
        }

        public bool HasNewlineAtEnd
        {
            get
            {
                var i = this.pos - 4;
                if (i < 0)
                    return false;
                var b = this.buf;
                return b[i] == 13 && b[i + 1] == 0 && b[i + 2] == 10 && b[i + 3] == 0;
            }
        }

        public StringBuilderReuse RemoveLastNewline()
        {
            if (this.HasNewlineAtEnd)
                this.pos -= 4;
            return this;
        }

        /// <summary>
        /// Index and Size are in chars. Size 0 does nothing, and a negative Size or a range past
        /// Length throws IndexOutOfRangeException. The Index + Size &lt; 0 test catches integer
        /// overflow.
        /// </summary>
        public StringBuilderReuse Remove(int Index, int Size)
        {
            if (Size <= 0)
            {
                if (Size == 0)
                    return this;
                throw new IndexOutOfRangeException();
            }

            if (Index < 0 || Index > (pos >> 1))
                throw new IndexOutOfRangeException();

            if ((Index + Size) < 0)
                throw new IndexOutOfRangeException();

            if ((Index + Size) > (pos >> 1))
                throw new IndexOutOfRangeException();

            // Shifts the tail left over the removed range. For example, Remove(1, 2) on "abcdef"
            // copies "def" to char 1, giving "adef" with pos 8.
            Array.Copy(this.buf, (Index + Size) << 1, this.buf, Index << 1, pos - ((Index + Size) << 1));
            this.pos -= (Size << 1);
            return this;
        }

        public StringBuilderReuse Insert(int Index, string Val)
        {
            // Index may equal Length, which appends at the end.
            if (Index < 0 || Index > (pos >> 1))
                throw new IndexOutOfRangeException();

            var Len = Val.Length;
            SecureSize(Len << 1);
            Index <<= 1;

            // Moves the tail right by Len chars, opening a gap that Val is then written into.
            // SecureSize above made room for the longer text.
            Array.Copy(buf, Index, buf, Index + (Len << 1), pos - Index);

            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    fixed (char* cptr = Val)
                    {
                        byte* bptr = ptr + Index;
                        char* cp = (char*)bptr;
                        for (int i = 0; i < Len; i++)
                            cp[i] = cptr[i];

                    }
                }
            }
            this.pos += (Len << 1);
            return this;
        }

        public StringBuilderReuse Insert(int Index, char Val)
        {
            if (Index < 0 || Index > (pos >> 1))
                throw new IndexOutOfRangeException();

            SecureSize(2);
            Index <<= 1;
            Array.Copy(this.buf, Index, buf, Index + 2, pos - Index);
            buf[Index] = (byte)Val;
            buf[Index + 1] = (byte)(Val >> 8);
            this.pos += 2;
            return this;
        }

        public StringBuilderReuse Insert(int Index, StringBuilderReuse Val)
        {
            if (Index < 0 || Index > (pos >> 1))
                throw new IndexOutOfRangeException();

            // Len is Val's byte count, so unlike Index it needs no shift.
            int Len = Val.pos;
            SecureSize(Len);
            Index <<= 1;

            Array.Copy(this.buf, Index, buf, Index + Len, pos - Index);
            Array.Copy(Val.buf, 0, buf, Index, Len);
            this.pos += Val.pos;
            return this;
        }

        /// <summary>
        /// Compacts in one pass: cnt counts the matches seen so far, and each kept char moves left
        /// by cnt. For example, removing 'x' from "axbxc" leaves "abc" and reduces pos by 4.
        /// </summary>
        public StringBuilderReuse Remove(char Val)
        {
            int EndPos = (this.pos >> 1);
            int cnt = 0;
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0; i < EndPos; i++)
                    {
                        char tmp = cp[i];
                        if (tmp != Val)
                            cp[i - cnt] = tmp;
                        else
                            cnt++;
                    }
                }
            }
            this.pos -= (cnt << 1);
            return this;
        }

        public int IndexOf(char Val)
        {
            var EndPos = (this.pos >> 1);
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0; i < EndPos; i++)
                    {
                        char tmp = cp[i];
                        if (tmp == Val)
                            return i;
                    }
                }
            }
            return -1;
        }

        public int LastIndexOf(char Val)
        {
            var EndPos = (this.pos >> 1);
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    while (--EndPos >= 0)
                    {
                        char tmp = cp[EndPos];
                        if (tmp == Val)
                            return EndPos;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the index of the first occurrence of Val, or -1, and a null or empty Val gives
        /// -1. A candidate counts only if it ends within Length, so a match that runs into bytes
        /// past pos is rejected.
        /// </summary>
        public int IndexOf(string Val)
        {
            if (Val == null || Val.Length == 0)
                return -1;

            var first = Val[0];

            var EndPos = (this.pos >> 1);
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0; i < EndPos; i++)
                    {
                        if (cp[i] == first)
                        {
                            int x;
                            for (x = 1; x < Val.Length; x++)
                            {
                                if (Val[x] != cp[x + i])
                                    break;
                            }
                            if (x == Val.Length)
                            {
                                if ((i + x) <= EndPos)
                                    return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes every non-overlapping occurrence, scanning left to right and compacting in place
        /// like Remove(char). A one-char Val uses Remove(char). For example, removing "XY" from
        /// "aXYbXY" gives "ab".
        /// </summary>
        public StringBuilderReuse Remove(string Val)
        {
            int Len = Val.Length;
            if (Len == 0)
                return this;

            if (Len == 1)
                return this.Remove(Val[0]);

            var first = Val[0];

            int EndPos = (this.pos >> 1);
            int cnt = 0;
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    int i = 0;
                    // Tests only positions where a full Val still fits. On a match, i skips past
                    // it and cnt grows by its length, so later chars shift left by cnt.
                    for (int x = EndPos - Len + 1; i < x; i++)
                    {
                        if (cp[i] == first)
                        {
                            int y = 1;
                            for (; y < Val.Length; y++)
                            {
                                if (Val[y] != cp[y + i])
                                    break;
                            }
                            if (y == Len)
                            {
                                cnt += y;
                                i += (y - 1);
                                continue;
                            }
                        }

                        if (cnt > 0)
                            cp[i - cnt] = cp[i];
                    }
                    // Copy remaining;
                    if (cnt > 0)
                    {
                        // The last Len - 1 chars cannot start a match, but they still have to move
                        // left when something was removed.
                        for (; i < EndPos; i++)
                            cp[i - cnt] = cp[i];
                    }
                }
            }
            this.pos -= (cnt << 1);
            return this;
        }

        /// <summary>
        /// Counts non-overlapping matches the same way Remove and Replace consume them. After a hit
        /// the scan resumes past its end, so "aaa" contains one "aa".
        /// </summary>
        int CountOccurrences(string Val)
        {
            int Len = Val.Length;
            int EndPos = (this.pos >> 1);
            int cnt = 0;
            for (int i = 0; i <= EndPos - Len; i++)
            {
                int y = 0;
                while (y < Len && this[i + y] == Val[y])
                    y++;
                if (y == Len)
                {
                    cnt++;
                    i += Len - 1;
                }
            }
            return cnt;
        }

        public StringBuilderReuse Replace(char OldVal, char NewVal)
        {
            var EndPos = (this.pos >> 1);
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0; i < EndPos; i++)
                    {
                        if (cp[i] == OldVal)
                            cp[i] = NewVal;
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Replaces each non-overlapping occurrence of OldVal from left to right. Replaced text is
        /// skipped, so a NewVal that contains OldVal is not replaced again. A null or empty NewVal
        /// turns the call into Remove(OldVal).
        /// </summary>
        public StringBuilderReuse Replace(string OldVal, string NewVal)
        {
            int OldLen = OldVal.Length;
            if (OldLen == 0)
                return this;

            if (NewVal == null || NewVal.Length == 0)
                return this.Remove(OldVal);

            var first = OldVal[0];

            var EndPos = (this.pos >> 1);
            // Reserves room once before pinning, because the loop writes through a pointer to the
            // current buf. The reservation is the larger of eight copies of NewVal in bytes and
            // the total growth, which is the occurrence count times (NewVal.Length - OldLen)
            // chars. For example, replacing "-" with "::" in "a-b-c" reserves max(32, 4) = 32
            // bytes.
            SecureSize(Math.Max((NewVal.Length * sizeof(char) * 8), CountOccurrences(OldVal) * (NewVal.Length - OldLen) * sizeof(char)));
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0, x = EndPos - OldLen + 1; i < x; i++)
                    {
                        if (cp[i] == first)
                        {
                            int y = 1;
                            for (; y < OldVal.Length; y++)
                            {
                                if (OldVal[y] != cp[y + i])
                                    break;
                            }
                            if (y == OldLen)
                            {
                                var NewValLen = NewVal.Length;
                                if (NewValLen != y) // we need to move stuff
                                {
                                    // When the lengths differ, the text after the match moves by
                                    // NewValLen - OldLen chars before NewVal is written.
                                    Array.Copy(buf, (i + y) << 1, buf, (i + NewValLen) << 1, (EndPos - i - y) << 1);
                                }
                                for (int q = 0; q < NewValLen; q++)
                                    cp[i + q] = NewVal[q];

                                // i lands on the last replaced char, so the loop's i++ resumes
                                // after it, and EndPos and x move by the length change. Continuing
                                // the example, "a-b-c" becomes "a::b-c" and then "a::b::c", with
                                // EndPos going 5, 6, 7.
                                i += (NewValLen - 1);
                                EndPos = EndPos + NewValLen - y;
                                x += NewValLen - y;
                            }
                        }
                    }
                }
            }
            this.pos = (EndPos << 1);
            return this;
        }

        public StringBuilderReuse Replace(string OldVal, StringBuilderReuse NewVal)
        {
            int OldLen = OldVal.Length;
            if (OldLen == 0)
                return this;

            if (NewVal == null || NewVal.pos == 0)
                return this.Remove(OldVal);

            var first = OldVal[0];

            var EndPos = (this.pos >> 1);
            // Makes the same reservation for a StringBuilderReuse value: four times NewVal's byte
            // count, or the total growth in bytes if that is larger.
            SecureSize(Math.Max((NewVal.pos << 2), (CountOccurrences(OldVal) * (NewVal.Length - OldLen)) << 1));
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    char* cp = (char*)ptr;
                    for (int i = 0, x = EndPos - OldLen + 1; i < x; i++)
                    {
                        if (cp[i] == first)
                        {
                            int y = 1;
                            for (; y < OldVal.Length; y++)
                            {
                                if (OldVal[y] != cp[y + i])
                                    break;
                            }
                            if (y == OldLen)
                            {
                                var NewValLen = NewVal.Length;
                                if (NewValLen != y) // we need to move stuff
                                {
                                    Array.Copy(buf, (i + y) << 1, buf, (i + NewValLen) << 1, (EndPos - i - y) << 1);
                                }
                                // Copies NewVal's bytes straight into the gap at char i.
                                Array.Copy(NewVal.buf, 0, buf, (i << 1), NewValLen<<1);

                                i += (NewValLen - 1);
                                EndPos = EndPos + NewValLen - y;
                                x += NewValLen - y;
                            }
                        }
                    }
                }
            }
            this.pos = (EndPos << 1);
            return this;
        }

        /// <summary>
        /// Appends each value followed by separator, then rewinds pos over the last separator, and
        /// an empty list adds nothing. Null entries add no text but still get a separator, so {"a",
        /// null, "b"} joined with "," gives "a,,b".
        /// </summary>
        public StringBuilderReuse Join(string separator, IList<string> values)
        {
            if (values.Count > 0)
            {
                for (int i = 0; i < values.Count; i++)
                    this.Append(values[i]).Append(separator);
                this.pos -= (separator.Length << 1);
            }
            return this;
        }

        public StringBuilderReuse Join(string separator, IEnumerable<string> values)
        {
            // The starting length is saved, and the trailing separator is removed only if
            // something was appended.
            var len = this.pos;
            foreach (var v in values)
                this.Append(v).Append(separator);
            if (len != pos)
                this.pos -= (separator.Length << 1);
            return this;
        }

        public StringBuilderReuse PadLeft(string Str, int Size, char Ch)
        {
            // Size is the total width, and Ch fills the difference; a longer Str is not cut. For
            // example, PadLeft("7", 3, '0') gives "007".
            return this.Append(Ch, (Size - Str.Length)).Append(Str);
        }

        public StringBuilderReuse PadRight(string Str, int Size, char Ch)
        {
            return this.Append(Str).Append(Ch, (Size - Str.Length));
        }

        public StringBuilderReuse Append(long n)
        {
            return AppendNum(n);
        }

        public StringBuilderReuse AppendNum(long n)
        {
            // Values up to 20 take a short path: 0 to 9 append one char, and 10 to 20 append the
            // entry from StringSplit.numbers. Every negative value also enters this branch,
            // appends '-' and continues with its magnitude.
            if (n <= 20)
            {
                if (n >= 0)
                {
                    if (n <= 9)
                        return Append((char)('0' + n));
                    return Append(StringSplit.numbers[n]);
                }
                else
                {
                    Append('-');
                    n = -n;
                }
            }
            unsafe
            {
                // Digits come out least significant first, so they fill the 24-byte stack buffer
                // from its end and are then appended in order; a long has at most 19 digits. For
                // example, 1234 leaves idx at 20 with "1234" in the last four bytes.
                byte* last = stackalloc byte[24];
                int idx = 24;
                for (; n > 0; n = n / 10)
                    last[--idx] = (byte)('0' + (n % 10));

                while (idx < 24)
                    Append((char)last[idx++]);
            }
            return this;
        }

        /// <summary>
        /// Appends n zero-padded to Len chars, with a leading '-' counting toward Len. For example,
        /// AppendNum0(42, 5) gives "00042" and AppendNum0(-7, 4) gives "-007". Values 0 to 20 are
        /// padded with PadLeft from StringSplit.numbers.
        /// </summary>
        public StringBuilderReuse AppendNum0(long n, int Len)
        {
            if (n <= 20)
            {
                if (n >= 0)
                    return this.PadLeft(StringSplit.numbers[n], Len, '0');
                else
                {
                    Append('-');
                    Len--;
                    n = -n;
                }
            }
            unsafe
            {
                byte* last = stackalloc byte[24];
                int idx = 24;
                for (; n > 0; n = n / 10)
                    last[--idx] = (byte)('0' + (n % 10));

                // The zero count is Len minus the digit count (24 - idx), so a number already
                // wider than Len gets no padding.
                Append('0', Len - (24 - idx));
                while (idx < 24)
                    Append((char)last[idx++]);
            }
            return this;
        }



        public string ToStringAndRelease()
        {
            // The string is built before Release, so it no longer depends on the buffer that goes
            // back to the pool.
            var str = ToString();
            Release();
            return str; 
        }

        public override string ToString()
        {
            // An empty text gives string.Empty without touching buf, which is null after Release.
            if (pos <= 0)
            {
                if (pos == 0)
                    return string.Empty;
                throw new Exception("Pos is negative =" + pos.ToString());
            }
            unsafe
            {
                fixed (byte* ptr = buf)
                {
                    // Reads pos >> 1 chars straight from the pinned buffer.
                    return new string((char*)ptr, 0, pos >> 1);
                }
            }
        }
    }
}
