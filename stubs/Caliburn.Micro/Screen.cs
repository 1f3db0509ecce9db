// Stand-in for Caliburn.Micro 3.x: screens, their views and their
// initialize/activate/deactivate/close lifecycle. Nothing here names a WPF type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// A view model with a lifecycle that a conductor or a window drives.
    /// </summary>
    public interface IScreen : INotifyPropertyChangedEx
    {
        string DisplayName { get; set; }

        bool IsActive { get; }

        event EventHandler<DeactivationEventArgs> Deactivated;

        void Activate();

        void Deactivate(bool close);

        /// <summary>
        /// Answers through the callback whether the screen may close now.
        /// </summary>
        void CanClose(Action<bool> callback);

        void TryClose(bool? dialogResult = null);
    }

    public class DeactivationEventArgs : EventArgs
    {
        /// <summary>
        /// Whether the screen was closed, not only deactivated.
        /// </summary>
        public bool WasClosed { get; set; }
    }

    /// <summary>
    /// A view model that remembers the views bound to it, one per context.
    /// </summary>
    public class ViewAware : PropertyChangedBase
    {
        private static readonly object DefaultContext = new object();

        internal readonly Dictionary<object, object> Views = new Dictionary<object, object>();

        /// <summary>
        /// The view attached for the context, or null.
        /// </summary>
        public virtual object GetView(object context = null)
        {
            Views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }

        /// <summary>
        /// Called by the binder (UI side only) when a view is bound to this model.
        /// </summary>
        internal void AttachView(object view, object context)
        {
            Views[context ?? DefaultContext] = view;
            var inner = ViewHooks.FirstNonGeneratedView(view);
            ViewHooks.OnFirstLoad(inner, OnViewLoaded);
            OnViewAttached(inner, context);
        }

        protected virtual void OnViewAttached(object view, object context)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }
    }

    /// <summary>
    /// Base of the client's view models.
    /// </summary>
    public class Screen : ViewAware, IScreen
    {
        private bool isActive;
        private bool isInitialized;
        private string displayName;

        public Screen()
        {
            displayName = GetType().FullName;
        }

        /// <summary>
        /// The conductor that holds this screen, if any.
        /// </summary>
        internal object Parent { get; set; }

        public virtual string DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                NotifyOfPropertyChange();
            }
        }

        public bool IsActive
        {
            get => isActive;
            private set
            {
                isActive = value;
                NotifyOfPropertyChange();
            }
        }

        public event EventHandler<DeactivationEventArgs> Deactivated;

        void IScreen.Activate()
        {
            if (IsActive)
            {
                return;
            }
            if (!isInitialized)
            {
                isInitialized = true;
                OnInitialize();
            }
            IsActive = true;
            OnActivate();
        }

        void IScreen.Deactivate(bool close)
        {
            if (IsActive || (isInitialized && close))
            {
                IsActive = false;
                OnDeactivate(close);
                Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
                if (close)
                {
                    Views.Clear();
                }
            }
        }

        /// <summary>
        /// Called once, before the first activation.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Closes this screen: through its conductor when it has one, else by closing its view
        /// (a window, with the dialog result when one is given). With neither, nothing happens.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
            {
                Execute.OnUIThread(() => conductor.CloseItem(this));
                return;
            }
            foreach (var view in Views.Values)
            {
                var close = view.GetType().GetMethod("Close", Type.EmptyTypes);
                if (close != null)
                {
                    Execute.OnUIThread(() => CloseView(view, close, dialogResult));
                    return;
                }
                var isOpen = view.GetType().GetProperty("IsOpen");
                if (isOpen != null)
                {
                    Execute.OnUIThread(() => isOpen.SetValue(view, false));
                    return;
                }
            }
        }

        private static void CloseView(object view, MethodInfo close, bool? dialogResult)
        {
            var result = view.GetType().GetProperty("DialogResult");
            if (dialogResult != null && result != null)
            {
                try
                {
                    result.SetValue(view, dialogResult);
                    return;
                }
                catch (TargetInvocationException)
                {
                    // Only a window shown as a dialog takes a result; any other one just closes.
                }
            }
            close.Invoke(view, null);
        }
    }
}
