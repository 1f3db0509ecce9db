/*
 * Code-behind for the login window, which only loads its XAML content.
 */
using System.Windows;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : Window
    {
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
