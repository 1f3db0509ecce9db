// Stand-in for Caliburn.Micro 3.x: the View.Model and View.Context attached properties, which show a
// model's view (for a context, X.YViewModel -> X.Y.Context) inside a ContentControl. WPF side.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnChanged));

        public static readonly DependencyProperty ContextProperty = DependencyProperty.RegisterAttached(
            "Context", typeof(object), typeof(View), new PropertyMetadata(null, OnChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        public static object GetContext(DependencyObject d) => d.GetValue(ContextProperty);

        public static void SetContext(DependencyObject d, object value) => d.SetValue(ContextProperty, value);

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var model = GetModel(d);
            // A null model leaves the old view shown, where CM clears the content; hosts other
            // than ContentControl are ignored.
            if (!(d is ContentControl host) || model == null)
            {
                return;
            }
            var context = GetContext(d);
            var view = ViewLocator.LocateForModel(model, context);
            ViewModelBinder.Bind(model, view, context);
            host.Content = view;
        }
    }
}
