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
        /// The view is bound by its element names. A PasswordBox does not bind, so this
        /// code-behind carries the three password boxes' values to and from the model.
        /// </summary>
        public LoginPageView()
        {
            InitializeComponent();
            LoginUserPwd.PasswordChanged += (s, e) => { if (DataContext is LoginPageViewModel model) model.LoginUserPwd = LoginUserPwd.Password; };
            RegisterUserPwd.PasswordChanged += (s, e) => { if (DataContext is LoginPageViewModel model) model.RegisterUserPwd = RegisterUserPwd.Password; };
            ConfirmRegisterPwd.PasswordChanged += (s, e) => { if (DataContext is LoginPageViewModel model) model.ConfirmRegisterPwd = ConfirmRegisterPwd.Password; };
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is LoginPageViewModel model)
                {
                    model.PropertyChanged += (m, a) => ShowPasswords(model);
                    ShowPasswords(model);
                }
            };
        }

        /// <summary>
        /// The model sets the passwords too (remembered password, reset, register success).
        /// </summary>
        private void ShowPasswords(LoginPageViewModel model)
        {
            Show(LoginUserPwd, model.LoginUserPwd);
            Show(RegisterUserPwd, model.RegisterUserPwd);
            Show(ConfirmRegisterPwd, model.ConfirmRegisterPwd);
        }

        internal static void Show(PasswordBox box, string password)
        {
            if (box.Password != (password ?? string.Empty))
            {
                box.Password = password ?? string.Empty;
            }
        }
    }
}
