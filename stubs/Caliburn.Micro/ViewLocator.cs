// Stand-in for Caliburn.Micro 3.x: finding a model's view by name, and the hooks ViewAware uses once
// a view is attached. WPF side, loaded only when a view is present.
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Caliburn.Micro
{
    internal static class ViewLocator
    {
        /// <summary>
        /// The model's view: the one already attached for the context when it is not a window,
        /// else a new instance of the located view type, else a TextBlock saying none was found.
        /// </summary>
        internal static UIElement LocateForModel(object model, object context)
        {
            if (model is ViewAware viewAware && viewAware.GetView(context) is UIElement attached && !(attached is Window))
            {
                return attached;
            }
            var viewType = LocateTypeForModelType(model.GetType(), context);
            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + model.GetType() + "." };
            }
            var view = (UIElement)Activator.CreateInstance(viewType);
            // A view whose constructor does not load its XAML is loaded here, as Caliburn does.
            viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance)?.Invoke(view, null);
            return view;
        }

        /// <summary>
        /// X.YViewModel -> X.YView (a ViewModels namespace becomes Views); with a context C,
        /// X.Y.C. Looked up in the model's assembly.
        /// </summary>
        internal static Type LocateTypeForModelType(Type modelType, object context)
        {
            var name = modelType.FullName;
            if (name == null || !name.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                return null;
            }
            name = name.Substring(0, name.Length - "Model".Length).Replace(".ViewModels.", ".Views.");
            if (context != null)
            {
                name = name.Substring(0, name.Length - "View".Length) + "." + context;
            }
            var viewType = modelType.Assembly.GetType(name);
            return viewType != null && typeof(UIElement).IsAssignableFrom(viewType) && !viewType.IsAbstract ? viewType : null;
        }
    }

    /// <summary>
    /// Converts a model into its bound view, for ContentControl content and default item templates.
    /// A value without a view is shown as it is.
    /// </summary>
    internal class ViewConverter : IValueConverter
    {
        internal static readonly ViewConverter Instance = new ViewConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || (ViewLocator.LocateTypeForModelType(value.GetType(), null) == null && !(value is ViewAware viewAware && viewAware.GetView() is UIElement)))
            {
                return value;
            }
            var view = ViewLocator.LocateForModel(value, null);
            if (!(view is FrameworkElement element && element.DataContext == value))
            {
                ViewModelBinder.Bind(value, view, null);
            }
            return view;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal static class ViewHooks
    {
        private static readonly ConditionalWeakTable<Window, object> generated = new ConditionalWeakTable<Window, object>();

        /// <summary>
        /// Marks a window the window manager made around a view that is not a window.
        /// </summary>
        internal static void MarkGenerated(Window window)
        {
            generated.Add(window, null);
        }

        /// <summary>
        /// The view inside a generated window, else the view itself.
        /// </summary>
        internal static object FirstNonGeneratedView(object view)
        {
            return view is Window window && generated.TryGetValue(window, out _) ? window.Content : view;
        }

        /// <summary>
        /// Runs the handler once the view is loaded (at once when it already is).
        /// </summary>
        internal static void OnFirstLoad(object view, System.Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }
    }
}
