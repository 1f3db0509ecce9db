using System;

namespace SunTaiLibrary
{
    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T args)
        {
            Args = args;
        }

        public T Args { get; }
    }
}
