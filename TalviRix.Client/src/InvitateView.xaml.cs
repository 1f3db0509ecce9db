/*
 * Invitation window code-behind; it only loads the content defined in XAML.
 */
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// InvitateView.xaml 的交互逻辑
    /// </summary>
    public partial class InvitateView : Window
    {
        public InvitateView()
        {
            InitializeComponent();
        }
    }
}
