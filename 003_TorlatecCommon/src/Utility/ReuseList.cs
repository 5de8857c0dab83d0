namespace Torlatec.Common.Utility
{
    /// <summary>
    /// A class whose instances are pooled by ReuseList. The node links the instance into the pool.
    /// </summary>
    public interface IReuseClass<T>
    {
        UniLinkedListNode<T> node { get; set; }
    }

    /// <summary>
    /// Pool of reusable instances. Create takes a released instance when there is one, otherwise
    /// makes a new one; Release hands an instance back.
    /// </summary>
    public class ReuseList<T> where T : class, IReuseClass<T>, new()
    {
        readonly UniLinkedList<T> free = new UniLinkedList<T>();

        public T Create()
        {
            lock (free)
            {
                var node = free.RemoveFirst();
                if (node != null)
                    return node.Value;
            }
            var obj = new T();
            obj.node = new UniLinkedListNode<T>(obj);
            return obj;
        }

        public void Release(T obj)
        {
            if (obj.node == null)
                obj.node = new UniLinkedListNode<T>(obj);
            lock (free)
                free.AddLast(obj.node);
        }
    }
}
