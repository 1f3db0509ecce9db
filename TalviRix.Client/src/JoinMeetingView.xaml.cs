/*
 * Code-behind for the join-meeting window; its constructor only loads the XAML-defined layout.
 */
using TalviRix.Client.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// JoinMeetingView.xaml 的交互逻辑
    /// </summary>
    public partial class JoinMeetingView : Window
    {
        public JoinMeetingView()
        {
            InitializeComponent();
        }
    }
}
