/*
 * Adds an Except overload that removes every element equal to one single item.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalviRix.Client.Extensions
{
    public static class EnumerableExtension
    {
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source,T item)
        {
            // Wraps the item in a one-element array so the LINQ set-difference Except is used;
            // like it, this also drops duplicates from the result.
            return source.Except(new[] { item });
        }
    }
}
