using System;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// Pooled StreamingManager that carries one request or reply. Take one with Create and hand it
    /// back with Release, or with ToByteArrayAndExit, once its bytes are used.
    /// </summary>
    public class StreamingManagerReuse : StreamingManager, IReuseClass<StreamingManagerReuse>
    {
        static readonly ReuseList<StreamingManagerReuse> ObjectList = new ReuseList<StreamingManagerReuse>();

        public UniLinkedListNode<StreamingManagerReuse> node { get; set; }
        /// <summary>
        /// Number of the request, set by Session.InitCall when logged in.
        /// </summary>
        public int MessageNumber;
        /// <summary>
        /// Asks the connection to send the request without compressing it.
        /// </summary>
        public bool NoCompression;

        public StreamingManagerReuse() { }

        static StreamingManagerReuse Take(int CompanyId)
        {
            var cs = ObjectList.Create();
            cs.CompanyId = CompanyId;
            return cs;
        }

        /// <summary>
        /// An empty stream to write.
        /// </summary>
        public static StreamingManagerReuse Create()
        {
            return Create(0, 0, null);
        }

        public static StreamingManagerReuse Create(int CompanyId)
        {
            return Create(CompanyId, 0, null);
        }

        /// <summary>
        /// A stream that reads buf.
        /// </summary>
        public static StreamingManagerReuse Create(byte[] buf)
        {
            return Create(0, 0, buf);
        }

        public static StreamingManagerReuse Create(byte[] buf, int CompanyId)
        {
            return Create(CompanyId, 0, buf);
        }

        /// <summary>
        /// With buf the stream reads buf; without it the stream is empty for writing, with room
        /// for Size bytes.
        /// </summary>
        public static StreamingManagerReuse Create(int CompanyId, int Size, byte[] buf)
        {
            var cs = Take(CompanyId);
            if (buf != null)
                cs.SetBuffer(buf, 0, buf.Length);
            else
            {
                if (cs.buf == null || !cs.ownBuffer || Size > cs.buf.Length)
                {
                    cs.buf = NewBuffer(Math.Max(Size, 256));
                    cs.ownBuffer = true;
                }
                cs.offset = 0;
                cs.length = 0;
                cs.position = 0;
            }
            return cs;
        }

        /// <summary>
        /// Hands the stream back to the pool. Large buffers go back to ReuseBuffer.
        /// </summary>
        public void Release()
        {
            if (buf != null && buf.Length >= 85000)
                ReleaseBuffer();
            else if (!ownBuffer)
                buf = null;
            MessageNumber = 0;
            NoCompression = false;
            ClearContext();
            ObjectList.Release(this);
        }

        public byte[] ToByteArrayAndExit()
        {
            return ToByteArrayAndExit(0);
        }

        /// <summary>
        /// The data from Offset to length; the stream is released.
        /// </summary>
        public byte[] ToByteArrayAndExit(int Offset)
        {
            var arr = new byte[Math.Max(length - Offset, 0)];
            Array.Copy(buf, offset + Offset, arr, 0, arr.Length);
            Release();
            return arr;
        }
    }
}
