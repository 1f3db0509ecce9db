/*
 * Subclasses Button to add a CornerRadius dependency property for templates to bind to. It also
 * overrides the default style key so that WPF looks up the theme style keyed by CornerButton, not
 * the one keyed by Button.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telratix.UI
{
    public class CornerButton : Button
    {
        static CornerButton()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CornerButton), new FrameworkPropertyMetadata(typeof(CornerButton)));
        }

        public CornerButton()
        {
        }

        public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CornerButton));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }
    }
}
