using System;
using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// Pooled Unistream for local work such as zipping or reading a file. Release it, or use one
    /// of the AndRelease methods, when done.
    /// </summary>
    public class UnistreamReuse : Unistream, IReuseClass<UnistreamReuse>
    {
        static readonly ReuseList<UnistreamReuse> ObjectList = new ReuseList<UnistreamReuse>();

        public UniLinkedListNode<UnistreamReuse> node { get; set; }

        public UnistreamReuse() { }

        public static UnistreamReuse Create()
        {
            return Create(0);
        }

        /// <summary>
        /// An empty stream with room for size bytes. It grows past that as it is written.
        /// </summary>
        public static UnistreamReuse Create(int size)
        {
            var st = ObjectList.Create();
            if (st.buf == null || !st.ownBuffer || size > st.buf.Length)
            {
                st.buf = NewBuffer(Math.Max(size, 256));
                st.ownBuffer = true;
            }
            st.offset = st.length = st.position = 0;
            return st;
        }

        /// <summary>
        /// A stream that reads buf.
        /// </summary>
        public static UnistreamReuse Create(byte[] buf)
        {
            var st = ObjectList.Create();
            st.SetBuffer(buf, 0, buf.Length);
            return st;
        }

        public void Release()
        {
            if (buf != null && buf.Length >= 85000)
                ReleaseBuffer();
            else if (!ownBuffer)
                buf = null;
            CompanyId = 0;
            SizeUnlimited = false;
            ObjectList.Release(this);
        }

        public byte[] ToArrayAndRelease()
        {
            var arr = ToArray();
            Release();
            return arr;
        }

        /// <summary>
        /// The array under the stream, which the stream no longer uses once released.
        /// </summary>
        public byte[] GetInternalArrayAndRelease()
        {
            var arr = buf;
            buf = null;
            ownBuffer = false;
            Release();
            return arr;
        }
    }

    /// <summary>
    /// A Unistream that owns the array it reads and hands it back to ReuseBuffer when disposed.
    /// </summary>
    public class UnistreamDisposable : Unistream
    {
        public UnistreamDisposable(byte[] buf) : base(buf)
        {
            ownBuffer = true;
        }

        protected override void Dispose(bool disposing)
        {
            ReleaseBuffer();
            base.Dispose(disposing);
        }
    }
}
