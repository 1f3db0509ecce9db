/*
 * Code-behind for the material management view; its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// MaterialManageView.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialManageView : UserControl
    {
        public MaterialManageView()
        {
            InitializeComponent();
        }
    }
}
