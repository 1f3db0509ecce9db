using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// FindPwdPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FindPwdPageView : UserControl
    {
        /// <summary>
        /// A PasswordBox does not bind, so the two password boxes carry their values to and from
        /// the model here.
        /// </summary>
        public FindPwdPageView()
        {
            InitializeComponent();
            RetrieveUserPwd.PasswordChanged += (s, e) => { if (DataContext is FindPwdPageViewModel model) model.RetrieveUserPwd = RetrieveUserPwd.Password; };
            ConfirmRetrievePwd.PasswordChanged += (s, e) => { if (DataContext is FindPwdPageViewModel model) model.ConfirmRetrievePwd = ConfirmRetrievePwd.Password; };
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is FindPwdPageViewModel model)
                {
                    model.PropertyChanged += (m, a) =>
                    {
                        LoginPageView.Show(RetrieveUserPwd, model.RetrieveUserPwd);
                        LoginPageView.Show(ConfirmRetrievePwd, model.ConfirmRetrievePwd);
                    };
                }
            };
        }
    }
}
