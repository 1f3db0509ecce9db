/*
 * Code-behind for the hotspot material view, which builds its XAML content and marks the enclosing
 * ListBoxItem selected when a hotspot text receives a mouse press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalviRix.Client.Models;
using Caliburn.Micro;
using NLog;
using ELab.Widgets;
using ELab.Widgets.Links;
using SunTaiLibrary;
using Autofac;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// HotspotMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class HotspotMaterialView : UserControl
    {
        public HotspotMaterialView()
        {
            InitializeComponent();
        }

        #region 仅选中状态触发文本框加载滚动条属性

        /// <summary>
        /// Hotspot文本素材在预览窗的显示方式：鼠标点击文字时才设置 ListBoxItem 被选中状态，以方便滚动条加载 !!!
        /// 图片素材预览窗的显示方式为鼠标在图片上方即设置 ListBoxItem 被选中状态，因此文字点击响应会显示有问题 !!!
        /// 本方法根据超链接解决方案思路修改而来 !!!
        /// </summary>
        private void HotspotText_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The handler must be attached to a ListBoxItem, because the direct cast throws
            // InvalidCastException for any other sender.
            var container = (ListBoxItem)sender;
            // Looks for an enclosing ListBoxItem through FindAncestor; when none is found, the
            // press changes no selection.
            var listBoxItem = container.FindAncestor<ListBoxItem>();
            if (listBoxItem != null)
            {
                listBoxItem.IsSelected = true;
            }
        }

        #endregion
    }
}
