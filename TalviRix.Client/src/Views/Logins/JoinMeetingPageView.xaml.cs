/*
 * Code-behind for the join-meeting page control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// JoinMeetingPageView.xaml 的交互逻辑
    /// </summary>
    public partial class JoinMeetingPageView : UserControl
    {
        public JoinMeetingPageView()
        {
            InitializeComponent();
        }
    }
}
