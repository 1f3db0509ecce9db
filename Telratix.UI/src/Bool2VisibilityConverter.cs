/*
 * Turns a boolean binding value into a Visibility for one-way bindings.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;

namespace Telratix.UI
{
    /// <summary>布尔值到是否可见
    /// 
    /// </summary>
    sealed internal class Bool2VisibilityConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool, null included, is treated like false and gives
            // Collapsed, so the element takes no layout space.
            if (value is bool)
            {
                bool val = (bool)value;
                if (val == true)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
