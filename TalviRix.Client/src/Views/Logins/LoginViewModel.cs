/*
 * Hosts the login-area pages and keeps one active at a time, going to the home page each time it
 * is activated. The constructor passes itself to the login, join and find-password pages as their
 * ParentView so they can close it. SendSms requests a verification code for the phone typed on the
 * page that matches the SMS type. On success it locks the clicked button for a 60-second
 * countdown.
 */
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Framework.Exceptions;
using MeldaVex.DapperFramework.Users;
using NLog;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// 登陆的统筹页面
    /// 1. 想登录，点直播间登录
    /// 2. 想直接进入直播间，点加入直播
    /// </summary>
    public class LoginViewModel : Conductor<LoginModuleAbstract>.Collection.OneActive
    {
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly HomePageViewModel homePageModel;
        private readonly LoginPageViewModel loginPageModel;
        private readonly JoinMeetingPageViewModel joinMeetingPageViewModel;
        private readonly FindPwdPageViewModel findPwdPageViewModel;

        private readonly HttpAccessor httpAccessor;
        private readonly TrtcAccessor trtcAccessor;

        public LoginViewModel(
            HomePageViewModel homePageModel,
            LoginPageViewModel loginPageModel,
            JoinMeetingPageViewModel joinMeetingPageViewModel,
            FindPwdPageViewModel findPwdPageViewModel,
            HttpAccessor httpAccessor,
            TrtcAccessor trtcAccessor)
        {
            this.homePageModel = homePageModel;
            this.loginPageModel = loginPageModel;
            this.joinMeetingPageViewModel = joinMeetingPageViewModel;
            this.findPwdPageViewModel = findPwdPageViewModel;

            this.httpAccessor = httpAccessor;
            this.trtcAccessor = trtcAccessor;

            // These assignments must come before any successful login, since
            // LoginPageViewModel.Login closes the window through ParentView.
            this.loginPageModel.ParentView = this;
            this.joinMeetingPageViewModel.ParentView = this;
            this.findPwdPageViewModel.ParentView = this;
        }

        public void NavigateToLogin()
        {
            ActivateItem(loginPageModel);
        }

        /// <summary>
        /// Activates the page first, then clears its password and RememberPwd. The stored login
        /// file is not changed.
        /// </summary>
        public void NavigateToLoginWithReset()
        {
            ActivateItem(loginPageModel);
            loginPageModel.ResetUserInfo();
        }

        public void NavigateToJoinMeeting()
        {
            ActivateItem(joinMeetingPageViewModel);
        }

        public void CancelJoinMeeting()
        {
            ActivateItem(homePageModel);
        }

        public void NavigateToRetrieve()
        {
            ActivateItem(findPwdPageViewModel);
        }

        /// <summary>
        /// Because this method is async void, its exceptions would not reach the caller, so each
        /// failure is caught and only logged. In that case the button stays enabled and no message
        /// is shown. A false result from the service also leaves the button unchanged.
        /// </summary>
        public async void SendSms(Button button, SmsType smsType)
        {
            // Any other SmsType falls back to the login phone. The service receives the enum's
            // numeric value.
            SmsSendInputDto smsSendInputDto = new SmsSendInputDto
            {
                userPhone = smsType switch
                {
                    SmsType.Register => loginPageModel.RegisterUserPhone,
                    SmsType.Login => loginPageModel.LoginUserPhone,
                    SmsType.FindPwd => findPwdPageViewModel.RetrieveUserPhone,
                    _ => loginPageModel.LoginUserPhone,
                },

                smsType = (int)smsType
            };
            try
            {
                bool result = await httpAccessor.LoginSendAsync(smsSendInputDto);
                if (result)
                {
                    button.IsEnabled = false;
                    // Counts the label down from 60 to 1 in one-second steps, about a minute in
                    // total, then restores the label and re-enables the button.
                    for (var i = 60; i > 0; i--)
                    {
                        button.Content = string.Format("{0}秒后可重新获取", i);
                        await Task.Delay(1000);
                    }
                    button.Content = "发送验证码";
                    button.IsEnabled = true;
                }
            }
            catch (WebException wex)
            {
                logger.Error(wex);
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        public void AutoEnterMeeting()
        {
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            ActivateItem(homePageModel);
        }
    }
}
