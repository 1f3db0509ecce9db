/*
 * Code-behind for the realtime view; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// RealtimeView.xaml 的交互逻辑
    /// </summary>
    public partial class RealtimeView : UserControl
    {
        public RealtimeView()
        {
            InitializeComponent();
        }
    }
}
