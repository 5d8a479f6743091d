// Stand-in for Wintellect PowerCollections' OrderedSet<T> (written from the game's calls), handing on to SortedSet<T>.
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class OrderedSet<T>
    {
        readonly SortedSet<T> set = new SortedSet<T>();

        public int Count => set.Count;

        // An item that compares equal is replaced; true if there was one.
        public bool Add(T item)
        {
            bool had = set.Remove(item);
            set.Add(item);
            return had;
        }

        public T RemoveFirst()
        {
            T item = set.Min;
            set.Remove(item);
            return item;
        }
    }
}
