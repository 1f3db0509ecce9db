/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// AttendeesView.xaml 的交互逻辑
    /// </summary>
    public partial class AttendeesView : UserControl
    {
        public AttendeesView()
        {
            InitializeComponent();
        }
    }
}
