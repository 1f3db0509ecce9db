// Stand-in for Caliburn.Micro 3.x: the bootstrapper that wires the container, the UI thread and the
// Application's events, then shows the root view.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class BootstrapperBase
    {
        private readonly bool useApplication;
        private bool isInitialized;

        protected BootstrapperBase(bool useApplication = true)
        {
            this.useApplication = useApplication;
        }

        /// <summary>
        /// Marshals Execute.OnUIThread to this thread's dispatcher, hooks the Application's
        /// Startup/Exit/DispatcherUnhandledException, runs Configure and points IoC at the container.
        /// </summary>
        protected void Initialize()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            var dispatcher = Dispatcher.CurrentDispatcher;
            Execute.Dispatch = action =>
            {
                if (dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    dispatcher.Invoke(action);
                }
            };

            if (useApplication && Application.Current != null)
            {
                Application.Current.Startup += OnStartup;
                Application.Current.Exit += OnExit;
                Application.Current.DispatcherUnhandledException += OnUnhandledException;
            }

            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual void Configure()
        {
        }

        /// <summary>
        /// The assemblies that hold the program's view models and views.
        /// </summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Resolves the view model and shows it in a window.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null), null, settings);
        }
    }
}
