/*
 * Serves as the base screen for login pages: it resolves the HTTP, TRTC and window accessors from
 * an Autofac scope and offers two post-sign-in helpers. TrySdkInitializeAsync fetches SDK settings
 * for the signed-in user, configures IM and TRTC, then marks initialization done. TryLoginIM logs
 * that user into IM. Both helpers report failures in an alert instead of throwing.
 */
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using MeldaVex.DapperFramework.Users;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace TalviRix.Client.Views.Logins
{
    /// <summary>
    /// 登录模块抽象类
    /// </summary>
    public abstract class LoginModuleAbstract : Screen
    {
        protected readonly HttpAccessor httpAccessor;
        private readonly TrtcAccessor trtcAccessor;
        protected readonly WindowAccessor windowAccessor;
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The parameterless constructor leaves every accessor null.
        /// </summary>
        public LoginModuleAbstract()
        {

        }

        public LoginModuleAbstract(ILifetimeScope lifetimeScope)
        {
            this.windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
            this.httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            this.trtcAccessor = lifetimeScope.Resolve<TrtcAccessor>();
        }

        /// <summary>
        /// Uses httpAccessor.TalviRixUser, so a user must already be signed in;
        /// GlobalVars.HasInitTim is set only after every configuration step succeeds.
        /// </summary>
        protected async Task TrySdkInitializeAsync()
        {
            try
            {
                TalviRixInitialize talviRixInitialize = new TalviRixInitialize();
                talviRixInitialize.UserGuid = httpAccessor.TalviRixUser.UserGuId;

                var initInfo = await httpAccessor.PullInitialize(talviRixInitialize);
                TimSdkExtension.Config(initInfo.IMUserSign, initInfo.SdkAppId);
                trtcAccessor.Config(initInfo.TRTCUserSign, initInfo.SdkAppId);
                TimSdkExtension.InitTim();
                GlobalVars.HasInitTim = true;
            }
            catch (Exception ex)
            {
                await windowAccessor.AlertAsync("初始化SDK失败。" + ex.Message);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// The user id is passed as both login arguments; a nonzero code is thrown into this
        /// method's own catch, which alerts and closes this screen.
        /// </summary>
        protected async Task TryLoginIM()
        {
            try
            {
                string userId = httpAccessor.TalviRixUser.UserGuId;
                var login = TImSdk.TImSdkService.GetInstance.Login(userId, userId);
                if (login.Code != 0)
                {
                    throw new Exception($"IM登录失败，错误码：{login.Code}，{login.Message}。");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                await windowAccessor.AlertAsync("登录IM失败。" + ex.Message);
                TryClose();
            }
        }
    }
}
