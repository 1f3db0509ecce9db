using Caliburn.Micro;
using System.Collections.Generic;
using System.Linq;

namespace TalviRix.Client
{
    public static class ConductorExtensions
    {
        public static void ActivateAll<T>(this Conductor<T>.Collection.AllActive conductor, params T[] items) where T : class
        {
            conductor.ActivateAll((IEnumerable<T>)items);
        }

        /// <summary>
        /// Activates each item in this conductor; the items are taken first, so a sequence read from
        /// another conductor's Items may change meanwhile.
        /// </summary>
        public static void ActivateAll<T>(this Conductor<T>.Collection.AllActive conductor, IEnumerable<T> items) where T : class
        {
            foreach (var item in items.ToArray())
            {
                conductor.ActivateItem(item);
            }
        }

        /// <summary>
        /// Deactivates every item of the conductor; closing also takes them out of Items.
        /// </summary>
        public static void DeactivateAll<T>(this Conductor<T>.Collection.AllActive conductor, bool close) where T : class
        {
            foreach (var item in conductor.Items.ToArray())
            {
                conductor.DeactivateItem(item, close);
            }
        }
    }
}
