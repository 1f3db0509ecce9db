using System;
using System.Threading.Tasks;

namespace RENRILIO.Widgets.Helper
{
    public static class AsyncEventExtensions
    {
        /// <summary>
        /// Raises an asynchronous event: calls each handler in subscription order and awaits it
        /// before the next, so the returned task completes when all have finished.
        /// </summary>
        public static async Task InvokeAsync<TArgs>(this Func<object, TArgs, Task> handler, object sender, TArgs args)
        {
            if (handler is null) return;
            foreach (Func<object, TArgs, Task> h in handler.GetInvocationList())
            {
                await h(sender, args);
            }
        }
    }
}
