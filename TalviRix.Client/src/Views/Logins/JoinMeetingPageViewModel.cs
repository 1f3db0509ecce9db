/*
 * Backs the page for joining a meeting with a phone number, an SMS code, a nickname and a numeric
 * room number and password. On activation it reloads the phone number and the mic and camera
 * choices stored by the last successful join. A phone number that matches the stored one sets
 * CasualLocalIs, which lets the join skip the SMS code. JoinMeeting validates the input, signs in,
 * prepares the IM session and opens the meeting window. SendSms requests a code and turns the
 * clicked button into a 60-second countdown.
 */
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Common;
using TalviRix.Client.Extensions;
using TalviRix.Framework.Exceptions;
using MeldaVex.DapperFramework;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using ELab.Widgets.Storage;
using NLog;
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TalviRix.Client.Views.Logins
{
    public class JoinMeetingPageViewModel : LoginModuleAbstract
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private string casualUserName;
        /// <summary>
        /// Each change recomputes CasualLocalIs against the phone stored by the last join, so
        /// retyping exactly that number re-enables the code-free path and any other value clears
        /// it.
        /// </summary>
        public string CasualUserName
        {
            get => casualUserName;
            set
            {
                if (string.Equals(casualUserName, value, StringComparison.Ordinal)) return;
                casualUserName = value;
                OnPropertyChanged(nameof(CasualUserName));
                CasualLocalIs = LocalUserName.Equals(casualUserName);
            }
        }

        private string localUserName = string.Empty;
        /// <summary>
        /// Holds the stored phone number that CasualUserName is compared with; it starts empty, so
        /// nothing matches until LoadUserInfo finds saved data.
        /// </summary>
        private string LocalUserName
        {
            get => localUserName;
            set
            {
                if (string.Equals(localUserName, value, StringComparison.Ordinal)) return;
                localUserName = value;
                OnPropertyChanged(nameof(LocalUserName));
            }
        }

        private string casualNickName;
        public string CasualNickName
        {
            get => casualNickName;
            set
            {
                if (string.Equals(casualNickName, value, StringComparison.Ordinal)) return;
                casualNickName = value;
                OnPropertyChanged(nameof(CasualNickName));
            }
        }

        private string casualSmsCode = string.Empty;
        public string CasualSmsCode
        {
            get => casualSmsCode;
            set
            {
                if (string.Equals(casualSmsCode, value, StringComparison.Ordinal)) return;
                casualSmsCode = value;
                OnPropertyChanged(nameof(CasualSmsCode));
            }
        }

        private string casualMeetRoomNo;
        public string CasualMeetRoomNo
        {
            get => casualMeetRoomNo;
            set
            {
                if (string.Equals(casualMeetRoomNo, value, StringComparison.Ordinal)) return;
                casualMeetRoomNo = value;
                OnPropertyChanged(nameof(CasualMeetRoomNo));
            }
        }

        private string casualMeetPwd;
        public string CasualMeetPwd
        {
            get => casualMeetPwd;
            set
            {
                if (string.Equals(casualMeetPwd, value, StringComparison.Ordinal)) return;
                casualMeetPwd = value;
                OnPropertyChanged(nameof(CasualMeetPwd));
            }
        }

        /// <summary>
        /// Reads and writes GlobalVars.AutoMic directly, so the value is shared with other code
        /// using that global and is not held by this instance.
        /// </summary>
        public bool CasualAutoMic
        {
            get => GlobalVars.AutoMic;
            set
            {
                if (CasualAutoMic == value)
                    return;
                GlobalVars.AutoMic = value;
                OnPropertyChanged(nameof(CasualAutoMic));
            }
        }

        public bool CasualAutoCamera
        {
            get => GlobalVars.AutoCamera;
            set
            {

                if (CasualAutoCamera == value)
                    return;
                GlobalVars.AutoCamera = value;
                OnPropertyChanged(nameof(CasualAutoCamera));
            }
        }

        private bool casualLocalIs;
        public bool CasualLocalIs
        {
            get => casualLocalIs;
            set
            {
                if (casualLocalIs == value)
                    return;
                casualLocalIs = value;
                OnPropertyChanged(nameof(CasualLocalIs));
            }
        }

        private string errorMessage;

        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                if (string.Equals(errorMessage, value, StringComparison.Ordinal)) return;
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private IScreen parentView;

        public IScreen ParentView
        {
            get => parentView;
            set
            {
                if (Equals(parentView, value))
                    return;
                parentView = value;
                OnPropertyChanged(nameof(ParentView));
            }
        }

        private readonly IWindowManager windowManager;
        /// <summary>
        /// The base constructor resolves the HTTP, TRTC and window accessors from the scope;
        /// windowManager opens the meeting window after a successful join.
        /// </summary>
        public JoinMeetingPageViewModel(ILifetimeScope lifetimeScope, IWindowManager windowManager)
          : base(lifetimeScope)
        {
            this.windowManager = windowManager;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failing check sets ErrorMessage and stops the
        /// method, so only one message shows at a time.
        /// </summary>
        public async Task JoinMeeting()
        {
            if (string.IsNullOrEmpty(CasualUserName))
            {
                ErrorMessage = "手机号不能为空";
                return;
            }
            // Requires exactly 11 digits: a leading 1, then one digit from 3 to 9, then nine more.
            bool phoneMatch = Regex.IsMatch(CasualUserName, @"^1[3456789]\d{9}$");
            if (!phoneMatch)
            {
                ErrorMessage = "请输入正确手机号";
                return;
            }
            // The SMS code is only required when the phone number does not match the stored one.
            if (!CasualLocalIs && string.IsNullOrEmpty(CasualSmsCode))
            {
                ErrorMessage = "验证码不能为空";
                return;
            }
            if (string.IsNullOrEmpty(CasualNickName))
            {
                ErrorMessage = "参会名称不能为空";
                return;
            }
            if (string.IsNullOrEmpty(CasualMeetRoomNo))
            {
                ErrorMessage = "会议房间号不能为空";
                return;
            }
            // int.TryParse also rejects values outside the Int32 range, and it drops leading
            // zeros, so a room number of "007" is sent as 7.
            if (!int.TryParse(CasualMeetRoomNo, out int meetRoomNo))
            {
                ErrorMessage = "会议房间号应为数字类型";
                return;
            }
            if (string.IsNullOrEmpty(CasualMeetPwd))
            {
                ErrorMessage = "会议密码不能为空";
                return;
            }
            if (!int.TryParse(CasualMeetPwd, out int meetPwd))
            {
                ErrorMessage = "会议密码应为数字类型";
                return;
            }
            string uid = ToolGuid.GuidTo16String();
            // When the number matches the stored one, a fixed code replaces the typed one; the
            // bool options are sent as 0 or 1.
            TalviRix_Casualuser user = new TalviRix_Casualuser()
            {
                CasualUserName = CasualUserName,
                CasualNickName = CasualNickName,
                CasualMeetRoomNo = meetRoomNo,
                CasualMeetPwd = meetPwd,
                CasualAtuoMic = Convert.ToInt32(CasualAutoMic),
                CasualAtuoCamera = Convert.ToInt32(CasualAutoCamera),
                CasualSmsCode = CasualLocalIs ? "000000" : CasualSmsCode,
                CasualLocalIs = Convert.ToInt32(CasualLocalIs),
                CasualSmsType = (int)SmsType.Login,
            };

            try
            {
                TalviRix_Casualuser_Subclass data = await httpAccessor.TalviRixSmsSignInAsync(user);
                // A null result ends the method with no message and no navigation.
                if (data != null)
                {
                    // Initialization is skipped once GlobalVars.HasInitTim is set. Both helpers
                    // catch their own exceptions, so this sequence goes on after a failed
                    // initialization or IM login.
                    if (!GlobalVars.HasInitTim)
                    {
                        await TrySdkInitializeAsync();
                    }
                    await TryLoginIM();

                    //处理分享屏幕时默认当前登录用户为秘书
                    await httpAccessor.MeetSelectSecretaryAsync(data.CasualMeetId);

                    TalviRix_Meeting meeting = await httpAccessor.GetMeetingAsync(data.CasualMeetId);
                    TalviRix_MeetingMembersInfo info = await httpAccessor.JoinMeetingAsync(meeting);

                    var role = info.GetMemberRole();
                    // Directors get DirectorCenterViewModel and every other role gets
                    // LiveBroadcastViewModel, both resolved from the IoC container.
                    IScreen screen = role == CustomMembers.Director ?
                            (IScreen)IoC.Get<DirectorCenterViewModel>() :
                            IoC.Get<LiveBroadcastViewModel>();
                    windowManager.ShowWindow(screen);
                    UpdateUserInfo();
                    GlobalVars.IsCasualJoinMeeting = true;
                    // ParentView must be set before a join reaches this point; closing it removes
                    // the login page once the meeting window is shown.
                    ParentView.TryClose();
                }
            }
            catch (WebException wex)
            {
                // Connection failures get a fixed message; server status errors show the server's
                // own message.
                logger.Error(wex);
                ErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
                ErrorMessage = rex.Message;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// The number is sent without the format check JoinMeeting applies. On success the button
        /// stays disabled for 60 one-second steps, its caption counting down from 60 to 1, and then
        /// it is re-enabled; on a false result or an exception it stays enabled.
        /// </summary>
        public async void SendSms(Button button)
        {
            SmsSendInputDto sendData = new SmsSendInputDto();

            sendData.userPhone = CasualUserName;
            sendData.smsType = (int)SmsType.Login;
            try
            {
                bool result = await httpAccessor.LoginSendAsync(sendData);
                if (result)
                {
                    // 设置短信不可用，60s后可发
                    button.IsEnabled = false;
                    for (int i = 60; i > 0; i--)
                    {
                        button.Content = string.Format("{0}秒后可重新获取", i);
                        await Task.Delay(1000);
                    }
                    // 可以重发
                    button.Content = "发送验证码";
                    button.IsEnabled = true;
                }
                else
                {
                    ErrorMessage = "验证码发送失败";
                }
            }
            catch (WebException wex)
            {
                logger.Error(wex);
                ErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
                ErrorMessage = rex.Message;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Saves CasualLocalIs as true, so the next time this page opens with the same phone number
        /// the SMS code is skipped. Failures are only logged and do not affect the join.
        /// </summary>
        void UpdateUserInfo()
        {
            try
            {
                JoinMeetingStorageData data = new JoinMeetingStorageData
                {
                    UserPhone = CasualUserName,
                    CasualAtuoCamera = CasualAutoCamera,
                    CasualAtuoMic = CasualAutoMic,
                    CasualLocalIs = true
                };
                this.storage.Put(data);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// CasualUserName is assigned before LocalUserName, so its setter compares with the old
        /// value; the stored CasualLocalIs is assigned after it and overrides that result.
        /// </summary>
        void LoadUserInfo()
        {
            try
            {
                JoinMeetingStorageData data = storage.Get();
                if (data != null)
                {
                    CasualAutoCamera = data.CasualAtuoCamera;
                    CasualAutoMic = data.CasualAtuoMic;
                    CasualUserName = data.UserPhone;
                    CasualLocalIs = data.CasualLocalIs;
                    LocalUserName = data.UserPhone;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        protected override void OnActivate()
        {
            // The saved data is loaded before the base activation runs.
            LoadUserInfo();
            base.OnActivate();
        }
        /// <summary>
        /// Holds the data saved under "JoinMeeting.Data" between sessions; UpdateUserInfo writes it
        /// and LoadUserInfo reads it.
        /// </summary>
        private LoginStorage<JoinMeetingStorageData> storage = new LoginStorage<JoinMeetingStorageData>("JoinMeeting.Data");
    }
}
