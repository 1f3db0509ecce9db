/*
 * Generic event arguments that carry a settable view of type T.
 */
using System;

namespace TalviRix.Client
{
    public class ViewLoadedEventArgs<T> : EventArgs
    {
        public T View { get; set; }
    }
}
