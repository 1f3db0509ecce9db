/*
 * Code-behind for one video tile control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// MultiVideoItemView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiVideoItemView : UserControl
    {
        public MultiVideoItemView()
        {
            InitializeComponent();
        }
    }
}
