/*
 * A GridViewColumn that holds three extra dependency properties (a fixed-width flag, a GridLength
 * for automatic sizing and a sort name) for other code to read and bind; the column itself does no
 * sizing or sorting with them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telratix.UI
{
    public class AutoWidthGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// 是否固定宽度
        /// </summary>
        public static readonly DependencyProperty IsFixedWidthProperty = DependencyProperty.Register("IsFixedWidth", typeof(bool), typeof(AutoWidthGridViewColumn));

        /// <summary>
        /// 自动设定宽度
        /// </summary>
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register("AutoWidth", typeof(GridLength), typeof(AutoWidthGridViewColumn));

        /// <summary>
        /// 设定的排序名称
        /// </summary>
        public static readonly DependencyProperty SortNameProperty = DependencyProperty.Register("SortName", typeof(string), typeof(AutoWidthGridViewColumn));

        /// <summary>
        /// 是否固定宽度
        /// </summary>
        public bool IsFixedWidth
        {
            // IsFixedWidthProperty is registered without metadata, so this reads false until
            // something sets it.
            get => (bool)GetValue(IsFixedWidthProperty);
            set => SetValue(IsFixedWidthProperty, value);
        }

        /// <summary>
        /// 设定的排序名称
        /// </summary>
        public string SortName
        {
            // No default value is registered, so this is null until set.
            get => (string)GetValue(SortNameProperty);
            set => SetValue(SortNameProperty, value);
        }

        /// <summary>
        /// 自动设定宽度
        /// </summary>
        public GridLength AutoWidth
        {
            get => (GridLength)GetValue(AutoWidthProperty);
            set => SetValue(AutoWidthProperty, value);
        }
    }
}
