using System.Collections.Generic;
using System.Linq;

namespace ObnoDexLibrary
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items that are not null.
        /// </summary>
        public static IEnumerable<T> ExcludeNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(item => item != null);
        }

        /// <summary>
        /// The items of first followed by those of second.
        /// </summary>
        public static IEnumerable<T> Merge<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return first.Concat(second);
        }
    }
}
