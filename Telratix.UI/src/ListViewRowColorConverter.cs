/*
 * Converts a ListViewItem into a row brush by its position: even rows get a transparent brush and
 * odd rows a beige one. The value must be a ListViewItem hosted in a ListView, and ConvertBack
 * only throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telratix.UI
{
    public sealed class ListViewRowColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListViewItem listViewItem = (ListViewItem)value;
            ListView listView = ItemsControl.ItemsControlFromItemContainer(listViewItem) as ListView;

            // Example: rows 0 and 2 are Transparent, and row 1 is Beige.
            int index = listView.ItemContainerGenerator.IndexFromContainer(listViewItem);
            if (index % 2 == 0)
                return Brushes.Transparent;
            return Brushes.Beige;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.Exception("Not Implemented");
        }
    }
}
