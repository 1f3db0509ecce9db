/*
 * Value converters for a tree list: one turns a node's nesting level into a left margin, the other
 * turns a bool into Visible or Hidden. RowExpander is a Control that only picks up the style keyed
 * by its own type. Both converters work one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telratix.UI.Tree
{
	class LevelToIndentConverter : IValueConverter
	{
		const double IndentSize = 19.0;

		public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
			// The value must be a boxed int; level 3 gives a left margin of 3 × 19 = 57.
			return new Thickness((int)o * IndentSize, 0, 0, 0);
		}

		public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
	class CanExpandConverter : IValueConverter {
		public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
			// Hidden rather than Collapsed still reserves the element's layout space.
			if ((bool)o)
				return Visibility.Visible;
			else
				return Visibility.Hidden;
		}

		public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
		}
	}

	public class RowExpander : System.Windows.Controls.Control {
		static RowExpander() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
		}
	}
}
