using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// LoginPageView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginPageView : UserControl
    {
        /// <summary>
        /// No code-behind logic; the view is bound by its element names.
        /// </summary>
        public LoginPageView()
        {
            InitializeComponent();
        }
    }
}
