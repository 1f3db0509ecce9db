using System;
using System.Collections.Generic;
using System.Linq;

namespace TalviRix.Client
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Runs the action on the first item; an empty sequence does nothing.
        /// </summary>
        public static void ForFirst<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source.Take(1))
            {
                action(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the action on every item, then empties the collection.
        /// </summary>
        public static void ClearWith<T>(this ICollection<T> source, Action<T> action)
        {
            foreach (var item in source.ToArray())
            {
                action(item);
            }
            source.Clear();
        }
    }
}
