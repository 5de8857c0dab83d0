/*
 * Keeps a pool of released byte arrays through weak references, so the garbage collector can still
 * reclaim a pooled array that nobody takes back. Each ReuseBuffer is a WeakReference owning one
 * list node. The static buffers list holds nodes whose target is a pooled array, and empties holds
 * nodes without one, ready for the next Release. Init must run before the other members, since
 * both lists start null. Both lists are guarded by locking the buffers object with
 * Monitor.TryEnter, without waiting or for at most 16 ms in Get; when the lock is busy a release
 * is dropped and Get or GetEmpty returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Torlatec.Common.Utility
{
    public class ReuseBuffer : WeakReference
    {
        UniLinkedListNode<ReuseBuffer> node;
        static UniLinkedList<ReuseBuffer> buffers;
        static UniLinkedList<ReuseBuffer> empties;

        public ReuseBuffer()
            : this(null)
        {
        }

        /// <summary>
        /// Holds buf weakly and creates the node that carries this instance in either list.
        /// </summary>
        public ReuseBuffer(byte[] buf)
            : base(buf)
        {
            node = new UniLinkedListNode<ReuseBuffer>(this);
        }

        public static int Count { get { return buffers.count; } }

        internal static void Init()
        {
            empties = new UniLinkedList<ReuseBuffer>();
            buffers = new UniLinkedList<ReuseBuffer>();
        }

        /// <summary>
        /// Pools only arrays of at least 85000 bytes, the size from which the .NET runtime places
        /// arrays on the large object heap, and only while fewer than 2000 are listed; the count is
        /// read without the lock.
        /// </summary>
        public static void ReleaseConditionel(byte[] buf)
        {
            if (buf.Length >= 85000 && buffers.count < 2000)
                Release(buf);
        }

        static public ReuseBuffer GetEmpty()
        {
            // The count is checked before locking as a cheap early exit; a node is only removed
            // and returned while the lock is held.
            if (empties.count > 0)
            {
                bool taken = false;
                try
                {
                    Monitor.TryEnter(buffers, ref taken);
                    if (taken)
                    {
                        var s = empties.RemoveFirst();
                        if (s != null)
                            return s.Value;
                    }
                }
                finally
                {
                    if (taken) Monitor.Exit(buffers);
                }
            }
            return null;
        }

        /// <summary>
        /// Adds this instance's own node to the end of buffers; nothing happens when the lock is
        /// busy.
        /// </summary>
        public void Release()
        {
            bool taken = false;
            try
            {
                Monitor.TryEnter(buffers, ref taken);
                if (taken)
                    buffers.AddLast(node);
            }
            finally
            {
                if (taken) Monitor.Exit(buffers);
            }
        }

        static public void Release(byte[] buf)
        {
            Release(buf, false);
        }

        /// <summary>
        /// An empty node is reused when available. With first set, the array goes to the head,
        /// where the front-to-back scan in Get meets it earlier.
        /// </summary>
        static internal void Release(byte[] buf, bool first)
        {
            bool taken = false;
            try
            {
                Monitor.TryEnter(buffers, ref taken);
                if (taken)
                {
                    // first use empty nodes that has no allocated buffer, then we create a new node
                    var node = empties.RemoveFirst();
                    if (node != null)
                        node.Value.Target = buf;
                    else
                        node = new ReuseBuffer(buf).node;

                    if (first)
                        buffers.AddFirst(node);
                    else
                        buffers.AddLast(node);
                }
            }
            finally
            {
                if (taken) Monitor.Exit(buffers);
            }
        }

        /// <summary>
        /// Finds an exact match or the smallest larger buffer within the allowed size. If not found we return null
        /// all buffers are checked to minimize memory, unless one within minSize is found first
        /// </summary>
        static public byte[] Get(int bufferSize, int ShiftMatch)
        {
            // minSize is the size that ends the search early and maxSize the exclusive upper
            // bound; ShiftMatch 0 accepts only bufferSize itself. Example: bufferSize 1000 with
            // ShiftMatch 2 gives minSize 1250 and no upper bound, so a 4000-byte array is held
            // until a smaller fit shows up and a 1200-byte one stops the scan; ShiftMatch 4 gives
            // minSize 1062 and maxSize 1063, accepting only 1000 to 1062.
            int maxSize, minSize;
            if (ShiftMatch == 0)
            {
                minSize = bufferSize;
                maxSize = bufferSize + 1;
            }
            else
            {
                minSize = bufferSize + (bufferSize >> ShiftMatch);
                if (ShiftMatch > 3) // buffers with 4+ shift have sizes 12.5%+ larger
                    maxSize = minSize + 1;
                else
                    maxSize = int.MaxValue;
            }

            UniLinkedListNode<ReuseBuffer> entryFound = null;
            byte[] buf = null;
            bool taken = false;
            try
            {
                // Waits up to 16 ms for the lock; a timeout returns null as if nothing matched.
                Monitor.TryEnter(buffers, 16, ref taken);
                if (taken)
                {
                    entryFound = null;

                    var next = buffers.head;
                    UniLinkedListNode<ReuseBuffer> nextNode;
                    while (next != null)
                    {
                        nextNode = next.next;

                        var bytes = (byte[])(next.Value.Target);
                        if (bytes != null)
                        {
                            var len = bytes.Length;
                            if (len >= bufferSize && len < maxSize)
                            {
                                buf = bytes;
                                entryFound = next;
                                // Lowering maxSize to the match means later entries replace it
                                // only if they are smaller.
                                maxSize = len;
                                if (maxSize <= minSize)
                                    break;
                            }
                        }
                        else // remove empty entry (data is old but not released)
                        {
                            buffers.Remove(next); // this changes the version of 'buffers' list, but we access it protected here
                            empties.AddLast(next); // add to empties as we only changed 'bufferes' version, which is what we need
                        }

                        next = nextNode;
                    }

                    if (entryFound != null)
                    {
                        // The returned array is detached from its weak reference and the node
                        // parked in empties, so the pool no longer lists the array it returns.
                        entryFound.Value.Target = null;
                        buffers.Remove(entryFound);
                        empties.AddLast(entryFound); // add to empties as we only changed 'bufferes' version, which is what we need
                        return buf;
                    }
                }
            }
            finally
            {
                if (taken) Monitor.Exit(buffers);
            }

            return null;
        }

        public static void DisposeDead()
        {
            bool taken = false;
            try
            {
                Monitor.TryEnter(buffers, ref taken);
                if (taken)
                {
                    var next = buffers.head;
                    UniLinkedListNode<ReuseBuffer> nextNode;
                    while (next != null)
                    {
                        nextNode = next.next;
                        // Removes nodes whose array was collected; at most 1000 are kept in
                        // empties and any beyond that are dropped.
                        if (!next.Value.IsAlive)
                        {
                            buffers.Remove(next);
                            if (empties.count < 1000)
                                empties.AddLast(next);
                        }

                        next = nextNode;
                    }
                }
            }
            finally
            {
                if (taken) Monitor.Exit(buffers);
            }
        }
    }
}
