// Stand-in for Caliburn.Micro 3.x: the event aggregator, delivering each published message to every
// live subscriber that handles its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Marks a subscriber.
    /// </summary>
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Unsubscribe(object subscriber);

        /// <summary>
        /// Delivers the message; marshal runs the delivery (e.g. on the UI thread).
        /// </summary>
        void Publish(object message, System.Action<System.Action> marshal);
    }

    /// <summary>
    /// Holds subscribers weakly: one that nothing else keeps alive stops receiving.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> subscribers = new List<WeakReference>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }
            lock (subscribers)
            {
                if (!subscribers.Any(x => x.Target == subscriber))
                {
                    subscribers.Add(new WeakReference(subscriber));
                }
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            lock (subscribers)
            {
                subscribers.RemoveAll(x => x.Target == subscriber || !x.IsAlive);
            }
        }

        public virtual void Publish(object message, System.Action<System.Action> marshal)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            object[] targets;
            lock (subscribers)
            {
                subscribers.RemoveAll(x => !x.IsAlive);
                targets = subscribers.Select(x => x.Target).Where(x => x != null).ToArray();
            }
            marshal(() =>
            {
                var messageType = message.GetType();
                foreach (var target in targets)
                {
                    foreach (var handler in target.GetType().GetInterfaces()
                        .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IHandle<>)
                            && x.GetGenericArguments()[0].IsAssignableFrom(messageType)))
                    {
                        try
                        {
                            handler.GetMethod("Handle").Invoke(target, new[] { message });
                        }
                        catch (TargetInvocationException ex)
                        {
                            // Rethrows the handler's own exception with its original stack; CM
                            // lets the TargetInvocationException wrapper through.
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }
            });
        }
    }

    public static class EventAggregatorExtensions
    {
        public static void PublishOnUIThread(this IEventAggregator eventAggregator, object message)
        {
            eventAggregator.Publish(message, Execute.OnUIThread);
        }

        /// <summary>
        /// Publishes on the UI thread; the task ends once every handler has run.
        /// </summary>
        public static Task PublishOnUIThreadAsync(this IEventAggregator eventAggregator, object message)
        {
            try
            {
                // Runs the handlers before returning, so the caller waits for them and gets an
                // already finished task; CM hands the delivery to the dispatcher and returns its
                // pending task.
                eventAggregator.PublishOnUIThread(message);
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }
}
