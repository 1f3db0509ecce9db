/*
 * Code-behind for the text label control; the constructor only loads its XAML layout, and the
 * displayed data comes from its view model.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// TextMaterialView.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class TextMaterialView : UserControl
    {
        public TextMaterialView()
        {
            InitializeComponent();
        }
    }
}
