// Stand-in for Caliburn.Micro 3.x: the Message.Attach attached property, which runs a model method
// with arguments when an element raises an event. WPF side, loaded only by XAML that uses it.
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]

namespace Caliburn.Micro
{
    /// <summary>
    /// <c>cal:Message.Attach="Method(args)"</c> or <c>"[Event Name] = [Action Method(args)]"</c>,
    /// several separated by ';'. The method runs on the first model up the tree that has it with
    /// that many parameters. Arguments: $source or $this (the element), $this.Property, $dataContext,
    /// $eventArgs, or a literal ('quoted' or bare) converted to the parameter's type. Without [Event], a button
    /// uses Click, a text box TextChanged, a selector SelectionChanged, anything else Loaded.
    /// </summary>
    public static class Message
    {
        private static readonly Regex messagePattern = new Regex(@"^\s*(?:\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+)?(?<method>\w+)\s*(?:\((?<args>.*)\))?\s*\]?\s*$");
        private static readonly Regex argumentPattern = new Regex(@"'[^']*'|[^,]+");

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string)d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d) || !(d is FrameworkElement element))
            {
                return;
            }
            // Handlers added for an earlier Attach value stay attached in this stub, whereas
            // Caliburn.Micro removes the old value's triggers when Attach changes.
            foreach (var text in ((string)e.NewValue ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var match = messagePattern.Match(text);
                if (!match.Success)
                {
                    throw new FormatException("Cannot parse message '" + text + "'.");
                }
                var eventName = match.Groups["event"].Success ? match.Groups["event"].Value
                    : element is ButtonBase ? "Click"
                    : element is TextBox ? "TextChanged"
                    : element is Selector ? "SelectionChanged"
                    : "Loaded";
                var eventInfo = element.GetType().GetEvent(eventName) ?? throw new ArgumentException(element.GetType() + " has no event " + eventName + ".");
                var trigger = new Trigger
                {
                    Element = element,
                    Method = match.Groups["method"].Value,
                    Arguments = argumentPattern.Matches(match.Groups["args"].Value).Cast<Match>()
                        .Select(x => x.Value.Trim()).Where(x => x.Length > 0).ToArray(),
                };
                eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger, typeof(Trigger).GetMethod(nameof(Trigger.Fire))));
            }
        }

        private class Trigger
        {
            public FrameworkElement Element;
            public string Method;
            public string[] Arguments;

            /// <summary>
            /// No Can&lt;Method&gt; guard is bound here, unlike Caliburn.Micro, whose action
            /// messages enable or disable the element by such a guard.
            /// </summary>
            public void Fire(object sender, EventArgs e)
            {
                var target = ViewModelBinder.FindTarget(Element, Method, Arguments.Length, out var method);
                if (target == null)
                {
                    throw new InvalidOperationException("No target found for method " + Method + ".");
                }
                var parameters = method.GetParameters();
                var values = Arguments.Select((x, i) => Evaluate(x, parameters[i].ParameterType, e)).ToArray();
                // The method's return value is dropped, so an IEnumerable<IResult> result is not
                // run as a coroutine as Caliburn.Micro would run it.
                ViewModelBinder.Call(target, method, values);
            }

            private object Evaluate(string argument, Type type, EventArgs e)
            {
                switch (argument.ToLowerInvariant())
                {
                    case "$source":
                        return Element;
                    case "$datacontext":
                        return Element.DataContext;
                    case "$eventargs":
                        return e;
                    case "$this":
                        return Element;
                }
                if (argument.StartsWith("$this.", StringComparison.OrdinalIgnoreCase))
                {
                    return Element.GetType().GetProperty(argument.Substring("$this.".Length))?.GetValue(Element);
                }
                var text = argument.Trim('\'');
                if (type.IsEnum)
                {
                    return Enum.Parse(type, text, true);
                }
                return type == typeof(string) || type == typeof(object) ? text : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
        }
    }
}
