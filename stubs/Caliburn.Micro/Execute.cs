// Stand-in for Caliburn.Micro 3.x: the service locator, UI-thread marshalling and Apply.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>
    /// Runs actions on the UI thread. Without a UI (no bootstrapper started) an action runs at once
    /// on the calling thread.
    /// </summary>
    public static class Execute
    {
        /// <summary>
        /// Set by the bootstrapper to the dispatcher's synchronous invoke; kept as a delegate so that
        /// this class names no WPF type.
        /// </summary>
        internal static System.Action<System.Action> Dispatch;

        public static void OnUIThread(this System.Action action)
        {
            var dispatch = Dispatch;
            if (dispatch == null)
            {
                action();
            }
            else
            {
                dispatch(action);
            }
        }
    }

    /// <summary>
    /// Resolves services through the container the bootstrapper (or a test) plugs in.
    /// </summary>
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) => throw new InvalidOperationException("IoC is not initialized.");

        public static Func<Type, IEnumerable<object>> GetAllInstances = service => throw new InvalidOperationException("IoC is not initialized.");

        public static System.Action<object> BuildUp = instance => throw new InvalidOperationException("IoC is not initialized.");

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item.
        /// </summary>
        public static void Apply<T>(this IEnumerable<T> enumerable, System.Action<T> action)
        {
            foreach (var item in enumerable)
            {
                action(item);
            }
        }
    }
}
