using System;
using System.Collections;
using System.Collections.Generic;

namespace Torlatec.Common
{
    /// <summary>
    /// Reads the records of a query reply one at a time, so a large reply is not held as one
    /// array. The reader owns the stream and releases it when the records are read or it is
    /// disposed. Without a stream (no records) it is empty.
    /// </summary>
    public class StreamingQueryReader<T> : IEnumerable<T>, IDisposable where T : TorlatecStreamableEntity
    {
        StreamingManagerReuse man;
        readonly Type type;
        int left;

        public StreamingQueryReader(StreamingManagerReuse man, Type type)
        {
            this.man = man;
            this.type = type;
            if (man != null)
            {
                left = (int)man.readNum();
                if (left < 0)
                {
                    man.QueryTruncated = true;
                    left = -left;
                }
            }
        }

        /// <summary>
        /// Records not read yet.
        /// </summary>
        public int Count { get { return left; } }

        public IEnumerator<T> GetEnumerator()
        {
            while (left > 0)
            {
                left--;
                yield return (T)man.ToObject(type);
            }
            Dispose();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose()
        {
            left = 0;
            var m = man;
            man = null;
            m?.Release();
        }
    }
}
