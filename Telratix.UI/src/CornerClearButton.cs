/*
 * A Button subclass that takes its default style from a theme entry keyed by its own type and adds
 * a CornerRadius property that a template can bind for rounded corners.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telratix.UI {
    public class CornerClearButton : Button {
        public static readonly DependencyProperty CornerRadiusProperty;

        static CornerClearButton() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (CornerClearButton), new FrameworkPropertyMetadata(typeof (CornerClearButton)));
            // Registered without metadata, so CornerRadius is a zero radius until it is set.
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CornerClearButton));
        }

        public CornerClearButton() {}

        public  CornerRadius CornerRadius {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
