// Stand-in for Caliburn.Micro 3.x: binds a view to its model, by the x:Name conventions, and finds
// the model up the tree that has a method. WPF side, loaded only when a view is present.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Caliburn.Micro
{
    internal static class ViewModelBinder
    {
        private static readonly DataTemplate itemTemplate = CreateItemTemplate();

        /// <summary>
        /// Sets the view's DataContext to the model, applies the conventions to the named elements
        /// of the view (the one inside a generated window) and attaches the view to the model.
        /// </summary>
        internal static void Bind(object model, UIElement view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = model;
            }
            if (ViewHooks.FirstNonGeneratedView(view) is FrameworkElement root)
            {
                foreach (var named in NamedElements(root))
                {
                    ApplyConvention(model, named);
                }
            }
            (model as ViewAware)?.AttachView(view, context);
        }

        /// <summary>
        /// The named elements of the view, not looking inside nested views (user controls, windows).
        /// </summary>
        private static IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current != root)
                {
                    if (current is FrameworkElement element && !string.IsNullOrEmpty(element.Name))
                    {
                        yield return element;
                    }
                    if (current is UserControl || current is Window)
                    {
                        continue;
                    }
                }
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    queue.Enqueue(child);
                }
            }
        }

        private static void ApplyConvention(object model, FrameworkElement element)
        {
            var name = element.Name;
            var modelType = model.GetType();
            var property = FindProperty(modelType, name);
            if (element is ButtonBase button)
            {
                var method = modelType.GetMethods().FirstOrDefault(x => x.Name == name);
                if (method != null)
                {
                    button.Click += (s, e) => Invoke(model, method, button);
                    BindGuard(button, model);
                    return;
                }
                if (property == null)
                {
                    // Not the model's: a click runs the method on the first model up the tree that has it.
                    button.Click += (s, e) =>
                    {
                        var target = FindTarget(button, name, -1, out var found);
                        if (target != null)
                        {
                            Invoke(target, found, button);
                        }
                    };
                    button.Loaded += (s, e) =>
                    {
                        var target = FindTarget(button, name, -1, out _);
                        if (target != null && target != model)
                        {
                            BindGuard(button, target);
                        }
                    };
                    return;
                }
            }
            if (property == null)
            {
                return;
            }
            var writable = property.CanWrite && property.GetSetMethod() != null;
            switch (element)
            {
                case TextBox textBox:
                    SetBinding(textBox, TextBox.TextProperty, new Binding(name) { Mode = writable ? BindingMode.TwoWay : BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                case TextBlock textBlock:
                    SetBinding(textBlock, TextBlock.TextProperty, new Binding(name) { Mode = BindingMode.OneWay });
                    break;
                case ToggleButton toggle:
                    SetBinding(toggle, ToggleButton.IsCheckedProperty, new Binding(name) { Mode = writable ? BindingMode.TwoWay : BindingMode.OneWay });
                    break;
                case Selector selector:
                    BindItems(selector, property);
                    var singular = name.EndsWith("ies") ? name.Substring(0, name.Length - 3) + "y" : name.TrimEnd('s');
                    var selected = new[] { "Selected", "Active", "Current" }.Select(x => FindProperty(modelType, x + singular)).FirstOrDefault(x => x != null);
                    if (selected != null)
                    {
                        SetBinding(selector, Selector.SelectedItemProperty, new Binding(selected.Name) { Mode = selected.CanWrite && selected.GetSetMethod() != null ? BindingMode.TwoWay : BindingMode.OneWay });
                    }
                    break;
                case ItemsControl itemsControl:
                    BindItems(itemsControl, property);
                    break;
                case ContentControl contentControl:
                    if (!(contentControl.Content is DependencyObject))
                    {
                        var useView = contentControl.ContentTemplate == null && contentControl.ContentTemplateSelector == null;
                        SetBinding(contentControl, ContentControl.ContentProperty, new Binding(name) { Mode = BindingMode.OneWay, Converter = useView ? ViewConverter.Instance : null });
                    }
                    break;
            }
        }

        /// <summary>
        /// Binds ItemsSource and, when the items have no template and are not plain values, shows
        /// each item as its located view.
        /// </summary>
        private static void BindItems(ItemsControl itemsControl, PropertyInfo property)
        {
            SetBinding(itemsControl, ItemsControl.ItemsSourceProperty, new Binding(property.Name) { Mode = BindingMode.OneWay });
            var itemType = property.PropertyType.GetInterfaces().Concat(new[] { property.PropertyType })
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
            if (itemsControl.ItemTemplate == null && itemsControl.ItemTemplateSelector == null && string.IsNullOrEmpty(itemsControl.DisplayMemberPath)
                && !(itemType != null && (itemType.IsValueType || itemType == typeof(string))))
            {
                itemsControl.ItemTemplate = itemTemplate;
            }
        }

        private static DataTemplate CreateItemTemplate()
        {
            var content = new FrameworkElementFactory(typeof(ContentControl));
            content.SetBinding(ContentControl.ContentProperty, new Binding { Converter = ViewConverter.Instance });
            content.SetValue(Control.IsTabStopProperty, false);
            content.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            content.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            var template = new DataTemplate { VisualTree = content };
            template.Seal();
            return template;
        }

        /// <summary>
        /// The public property of that name; a property hidden with 'new' gives the most derived one.
        /// </summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            return type.GetProperties().FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Leaves a binding set in the XAML alone.
        /// </summary>
        private static void SetBinding(FrameworkElement element, DependencyProperty property, Binding binding)
        {
            if (BindingOperations.GetBindingBase(element, property) == null)
            {
                element.SetBinding(property, binding);
            }
        }

        /// <summary>
        /// Enables the button by the model's Can&lt;Name&gt; property when there is one.
        /// </summary>
        private static void BindGuard(ButtonBase button, object model)
        {
            var guard = FindProperty(model.GetType(), "Can" + button.Name);
            if (guard != null)
            {
                SetBinding(button, UIElement.IsEnabledProperty, new Binding(guard.Name) { Source = model, Mode = BindingMode.OneWay });
            }
        }

        /// <summary>
        /// Calls a convention-bound method: a parameter that takes the source element gets it, any
        /// other its default value.
        /// </summary>
        private static void Invoke(object target, MethodInfo method, FrameworkElement source)
        {
            var args = method.GetParameters()
                .Select(x => x.ParameterType.IsInstanceOfType(source) ? source : x.ParameterType.IsValueType ? Activator.CreateInstance(x.ParameterType) : null)
                .ToArray();
            Call(target, method, args);
        }

        internal static void Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        /// <summary>
        /// The first DataContext from the element up its logical (else visual) parents that has a
        /// public method of that name (with that many parameters, unless argumentCount is -1).
        /// </summary>
        internal static object FindTarget(DependencyObject from, string methodName, int argumentCount, out MethodInfo method)
        {
            object last = null;
            for (var current = from; current != null; current = (current as ContextMenu)?.PlacementTarget ?? LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                if (current is FrameworkElement element && element.DataContext != null && element.DataContext != last)
                {
                    last = element.DataContext;
                    method = last.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && (argumentCount < 0 || x.GetParameters().Length == argumentCount));
                    if (method != null)
                    {
                        return last;
                    }
                }
            }
            method = null;
            return null;
        }
    }
}
