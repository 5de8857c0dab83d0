namespace Torlatec.Common.Utility
{
    /// <summary>
    /// Node of a UniLinkedList. The node belongs to its value and moves between lists with it.
    /// </summary>
    public class UniLinkedListNode<T>
    {
        public T Value;
        public UniLinkedListNode<T> next;
        public UniLinkedListNode<T> prev;

        public UniLinkedListNode(T value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Doubly linked list of nodes that callers create and keep, so nodes can be moved between
    /// lists without allocating. Not thread safe: callers lock around it.
    /// </summary>
    public class UniLinkedList<T>
    {
        public UniLinkedListNode<T> head;
        UniLinkedListNode<T> tail;
        public int count;

        public void AddFirst(UniLinkedListNode<T> node)
        {
            node.prev = null;
            node.next = head;
            if (head != null)
                head.prev = node;
            else
                tail = node;
            head = node;
            count++;
        }

        public void AddLast(UniLinkedListNode<T> node)
        {
            node.next = null;
            node.prev = tail;
            if (tail != null)
                tail.next = node;
            else
                head = node;
            tail = node;
            count++;
        }

        public void Remove(UniLinkedListNode<T> node)
        {
            if (node.prev != null)
                node.prev.next = node.next;
            else
                head = node.next;
            if (node.next != null)
                node.next.prev = node.prev;
            else
                tail = node.prev;
            node.next = node.prev = null;
            count--;
        }

        public UniLinkedListNode<T> RemoveFirst()
        {
            var node = head;
            if (node != null)
                Remove(node);
            return node;
        }
    }
}
