/*
 * Code-behind for the hotspot editing window; the constructor only loads the window's XAML layout,
 * and all of its behaviour comes from the view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// HotspotEditView.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class HotspotEditView : Window
    {
        public HotspotEditView()
        {
            InitializeComponent();
        }
    }
}
