using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// FindPwdPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FindPwdPageView : UserControl
    {
        public FindPwdPageView()
        {
            InitializeComponent();
        }
    }
}
