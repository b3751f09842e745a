// Stand-in for the collection extensions of the client common library (AddRange, Exclude) and of
// the visualization common model (Move).
using System.Collections.Generic;
using System.Linq;

namespace ElleLix.Visualization.Client.Common
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            ThrowHelper.ThrowIfArgumentNull(collection, "collection");
            ThrowHelper.ThrowIfArgumentNull(items, "items");

            // Materialized first, so items computed from the collection itself don't see the adds.
            foreach (var item in items.ToList())
            {
                collection.Add(item);
            }
        }

        /// <summary>The sequence without the given item (compared with the default comparer).</summary>
        public static IEnumerable<T> Exclude<T>(this IEnumerable<T> source, T item)
        {
            ThrowHelper.ThrowIfArgumentNull(source, "source");
            var comparer = EqualityComparer<T>.Default;
            return source.Where(element => !comparer.Equals(element, item));
        }
    }
}

namespace ElleLix.Visualization.Common.Model
{
    using ElleLix.Visualization.Client.Common;

    public static class ListExtensions
    {
        /// <summary>Moves the item at oldIndex to newIndex, shifting the items between.</summary>
        public static void Move<T>(this IList<T> list, int oldIndex, int newIndex)
        {
            ThrowHelper.ThrowIfArgumentNull(list, "list");
            var item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }
    }
}
