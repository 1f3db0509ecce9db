/*
 * Code-behind for the new director template window; the constructor only calls InitializeComponent
 * to load the layout declared in XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// NewDirectorTemplateView.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class NewDirectorTemplateView : Window
    {
        public NewDirectorTemplateView()
        {
            InitializeComponent();
        }
    }
}
