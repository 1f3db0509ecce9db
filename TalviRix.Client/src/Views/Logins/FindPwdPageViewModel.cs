/*
 * Drives the reset-password page. The view pushes the phone number, the new password, its
 * confirmation and the SMS code into these properties. Retrieve checks them in a fixed order,
 * stops at the first failure and shows that failure's message through RetrieveErrorMessage. When
 * every check passes, it sends the phone, the signed password and the code through the inherited
 * httpAccessor. On a true reply it clears the form, waits one second and asks ParentView to return
 * to login.
 */
using Autofac;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using CM = Caliburn.Micro;
using System.Net;
using System.Text.RegularExpressions;
using MeldaVex.DapperFramework.Users;
using TalviRix.Elder;
using TalviRix.Framework.Exceptions;

namespace TalviRix.Client.Views.Logins
{
    public class FindPwdPageViewModel : LoginModuleAbstract
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The lifetime scope is handed to LoginModuleAbstract, the base that Retrieve's
        /// httpAccessor comes from.
        /// </summary>
        public FindPwdPageViewModel(ILifetimeScope lifetimeScope) : base(lifetimeScope) { }


        // 属性集合 
        #region
        private string _RetrieveUserPhone;
        public string RetrieveUserPhone
        {
            get { return _RetrieveUserPhone; }
            set
            {
                // The ordinal comparison means assigning an unchanged value raises no
                // notification; the other setters below follow the same rule.
                if (StringComparer.Ordinal.Equals(_RetrieveUserPhone, value))
                    return;
                _RetrieveUserPhone = value;
                OnPropertyChanged(ViewModel.RetrieveUserPhone);
            }
        }

        private string _RetrieveUserPwd;
        public string RetrieveUserPwd
        {
            get { return _RetrieveUserPwd; }
            set
            {
                // The view's PasswordChanged handler writes here on every keystroke. Each real
                // change fires PropertyChanged, and the view answers by refreshing both password
                // boxes.
                if (StringComparer.Ordinal.Equals(_RetrieveUserPwd, value))
                    return;
                _RetrieveUserPwd = value;
                OnPropertyChanged(ViewModel.RetrieveUserPwd);
            }
        }

        private string _ConfirmRetrievePwd;
        public string ConfirmRetrievePwd
        {
            get { return _ConfirmRetrievePwd; }
            set
            {
                if (StringComparer.Ordinal.Equals(_ConfirmRetrievePwd, value))
                    return;
                _ConfirmRetrievePwd = value;
                OnPropertyChanged(ViewModel.ConfirmRetrievePwd);
            }
        }

        private string _RetrieveSmsCode;
        public string RetrieveSmsCode
        {
            get { return _RetrieveSmsCode; }
            set
            {
                if (StringComparer.Ordinal.Equals(_RetrieveSmsCode, value))
                    return;
                _RetrieveSmsCode = value;
                OnPropertyChanged(ViewModel.RetrieveSmsCode);
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so the message reads blank before any check
        /// runs.
        /// </summary>
        private string _RetrieveErrorMessage = string.Empty;
        public string RetrieveErrorMessage
        {
            get { return _RetrieveErrorMessage; }
            set
            {
                if (StringComparer.Ordinal.Equals(_RetrieveErrorMessage, value))
                    return;
                _RetrieveErrorMessage = value;
                OnPropertyChanged(ViewModel.RetrieveErrorMessage);
            }
        }
        private LoginViewModel _ParentView;
        /// <summary>
        /// Must be set before a reset succeeds, because Retrieve navigates through it.
        /// </summary>
        public LoginViewModel ParentView
        {
            get { return _ParentView; }
            set
            {
                if (object.Equals(_ParentView, value))
                    return;
                _ParentView = value;
                OnPropertyChanged(ViewModel.ParentView);
            }
        }
        #endregion



        // 方法
        public async Task Retrieve()
        {
            if (String.IsNullOrEmpty(RetrieveUserPhone))
            {
                RetrieveErrorMessage = "手机号不能为空";
                return;
            }
            // Requires exactly 11 digits: a leading 1, then 3 to 9, then nine more. For example,
            // 13812345678 passes, 12812345678 fails at the second digit, and 1381234567 fails on
            // length.
            bool isPhone = Regex.IsMatch(RetrieveUserPhone, @"^1[3456789]\d{9}$");
            if (!isPhone)
            {
                RetrieveErrorMessage = "请输入正确手机号";
                return;
            }
            if (String.IsNullOrEmpty(RetrieveUserPwd))
            {
                RetrieveErrorMessage = "密码不能为空";
                return;
            }
            // An ordinal compare, so a confirmation that is left null or differs in any character
            // fails here even when the password is filled.
            if (RetrieveUserPwd != ConfirmRetrievePwd)
            {
                RetrieveErrorMessage = "两次输入密码不匹配";
                return;
            }
            if (String.IsNullOrEmpty(RetrieveSmsCode))
            {
                RetrieveErrorMessage = "验证码不能为空";
                return;
            }


            // The password goes through MD5Helper.MakeSign before it is placed in the request
            // object, so the entered text itself is not sent.
            var userPwd = new TalviRixUserPwd
            {
                userPhone = RetrieveUserPhone,
                pwd = MD5Helper.MakeSign(RetrieveUserPwd),
                smsCode = RetrieveSmsCode
            };

            try
            {
                var res = await httpAccessor.UpdatePwdAsync(userPwd);
                // Only a true result changes the page; on false, the fields and the message stay
                // as they were.
                if (res)
                {
                    RetrieveUserPhone = string.Empty;
                    // Clearing the password properties raises PropertyChanged, which makes the
                    // view empty both password boxes; the SMS code is kept.
                    RetrieveUserPwd = string.Empty;
                    ConfirmRetrievePwd = string.Empty;
                    RetrieveErrorMessage = "设置密码成功，即将转到登录界面";
                    // The one-second pause lets the success message be seen before navigation.
                    await Task.Delay(1000);
                    ParentView.NavigateToLoginWithReset();
                }
            }
            catch (WebException wex)
            {
                logger.Error(wex);
                // Connection failures get a fixed message instead of the exception text.
                RetrieveErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
                RetrieveErrorMessage = rex.Message;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                RetrieveErrorMessage = ex.Message;
            }

        }
    }
}
