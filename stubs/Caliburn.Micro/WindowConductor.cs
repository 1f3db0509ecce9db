// Stand-in for Caliburn.Micro 3.x: the WPF side of WindowManager, creating the window and keeping
// the model's lifecycle and the window's in step. Loaded only when a window opens.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    internal class WindowConductor
    {
        private readonly object model;
        private readonly Window view;
        private bool deactivatingFromView;
        private bool deactivateFromViewModel;
        private bool actuallyClosing;

        private WindowConductor(object model, Window view)
        {
            this.model = model;
            this.view = view;
            // Only a model that is an IScreen is activated here, deactivated when the window
            // closes and asked before the window closes. Caliburn checks IActivate, IDeactivate
            // and IGuardClose one by one, so there a model that has only some of them still gets
            // those parts.
            if (model is IScreen screen)
            {
                screen.Activate();
                screen.Deactivated += Deactivated;
                view.Closing += Closing;
            }
            view.Closed += Closed;
        }

        internal static bool? ShowDialog(object model, object context, IDictionary<string, object> settings)
        {
            return CreateWindow(model, true, context, settings).ShowDialog();
        }

        internal static void Show(object model, object context, IDictionary<string, object> settings)
        {
            CreateWindow(model, false, context, settings).Show();
        }

        private static Window CreateWindow(object model, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var located = ViewLocator.LocateForModel(model, context);
            var window = located as Window;
            if (window == null)
            {
                window = new Window { Content = located, SizeToContent = SizeToContent.WidthAndHeight };
                ViewHooks.MarkGenerated(window);
                var owner = InferOwnerOf(window);
                window.WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
                window.Owner = owner;
            }
            else if (isDialog)
            {
                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.Owner = owner;
                }
            }

            ViewModelBinder.Bind(model, window, context);
            // The title is bound to DisplayName only for a model that is an IScreen, where
            // Caliburn does this for any model that is an IHaveDisplayName.
            if (model is IScreen && string.IsNullOrEmpty(window.Title) && BindingOperations.GetBindingBase(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty, nameof(IScreen.DisplayName));
            }
            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }
            new WindowConductor(model, window);
            return window;
        }

        /// <summary>
        /// The application's active window, else its main window when shown; never the window itself.
        /// </summary>
        private static Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            active = active ?? (application.MainWindow != null && application.MainWindow.IsLoaded ? application.MainWindow : null);
            return active == window ? null : active;
        }

        private void Closed(object sender, System.EventArgs e)
        {
            view.Closed -= Closed;
            view.Closing -= Closing;
            if (deactivateFromViewModel || !(model is IScreen screen))
            {
                return;
            }
            deactivatingFromView = true;
            screen.Deactivate(true);
            deactivatingFromView = false;
        }

        private void Deactivated(object sender, DeactivationEventArgs e)
        {
            if (!e.WasClosed)
            {
                return;
            }
            ((IScreen)model).Deactivated -= Deactivated;
            if (deactivatingFromView)
            {
                return;
            }
            deactivateFromViewModel = true;
            actuallyClosing = true;
            view.Close();
            actuallyClosing = false;
            deactivateFromViewModel = false;
        }

        /// <summary>
        /// Asks the model whether it may close. An answer given later cancels this close and closes
        /// again when it is yes.
        /// </summary>
        private void Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
            {
                return;
            }
            if (actuallyClosing)
            {
                actuallyClosing = false;
                return;
            }
            bool runningAsync = false, answered = false;
            ((IScreen)model).CanClose(canClose => Execute.OnUIThread(() =>
            {
                if (runningAsync && canClose)
                {
                    actuallyClosing = true;
                    view.Close();
                }
                else
                {
                    e.Cancel = !canClose;
                }
                answered = true;
            }));
            if (answered)
            {
                return;
            }
            runningAsync = e.Cancel = true;
        }
    }
}
