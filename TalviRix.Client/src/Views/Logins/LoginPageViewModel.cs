/*
 * Drives the login page's password login, SMS-code login and registration, and sets the validation
 * messages bound to the view. Login validates input and calls the HTTP service. On success it
 * initializes the SDK if needed, logs into IM, opens the meeting-entry window and closes the
 * parent conductor, so ParentView must be set first. A successful password login stores the phone
 * number, plus the password when RememberPwd is on, in a local file that is read back each time
 * the page activates. A successful registration copies the new credentials into the login fields
 * and switches to the login tab.
 */
using Autofac;
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ELab.Widgets.Storage;
using TalviRix.Elder;
using TalviRix.Framework.Exceptions;
using MeldaVex.DapperFramework.Users;
using NLog;

namespace TalviRix.Client.Views.Logins
{
    public class LoginPageViewModel : LoginModuleAbstract
    {
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _loginUserPhone;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _loginUserPwd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _loginErrorMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _loginSmsCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _registerUserPhone;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _registerUserPwd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _confirmRegisterPwd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _registerSmsCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _registerErrorMessage = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isLoginPageChecked = true;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _rememberPwd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IScreen _parentView;

        private readonly IntoMeetingViewModel intoMeetingViewModel;
        private readonly IWindowManager windowManager;
        private bool isLoginByPassword = true;
        /// <summary>
        /// Local store for the last login. UpdateUserInfo writes it and LoadUserInfo reads it.
        /// </summary>
        private LoginStorage<LoginStorageData> loginStorage = new LoginStorage<LoginStorageData>("Login.data");
        /// <summary>
        /// Nothing here reassigns this, so passwords are always sent as MD5Helper.MakeSign output
        /// rather than as plain text.
        /// </summary>
        private UserLoginType loginType = UserLoginType.Password;

        public LoginPageViewModel(
            IntoMeetingViewModel intoMeetingViewModel,
            IWindowManager windowManager,
            ILifetimeScope lifetimeScope) : base(lifetimeScope)
        {
            this.intoMeetingViewModel = intoMeetingViewModel;
            this.windowManager = windowManager;
        }

        #region Login

        public string LoginUserPhone
        {
            get { return _loginUserPhone; }
            set
            {
                // The ordinal comparison skips the change notification when the value is
                // unchanged. The other setters follow the same pattern.
                if (string.Equals(_loginUserPhone, value, StringComparison.Ordinal)) return;
                _loginUserPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginUserPhone)));
            }
        }

        public string LoginUserPwd
        {
            get { return _loginUserPwd; }
            set
            {
                if (string.Equals(_loginUserPwd, value, StringComparison.Ordinal)) return;
                _loginUserPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginUserPwd)));
            }
        }

        public string LoginErrorMessage
        {
            get { return _loginErrorMessage; }
            set
            {
                if (string.Equals(_loginErrorMessage, value, StringComparison.Ordinal)) return;
                _loginErrorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginErrorMessage)));
            }
        }

        public string LoginSmsCode
        {
            get { return _loginSmsCode; }
            set
            {
                if (string.Equals(_loginSmsCode, value, StringComparison.Ordinal)) return;
                _loginSmsCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoginSmsCode)));
            }
        }

        #endregion Login

        #region Register

        public string RegisterUserPhone
        {
            get { return _registerUserPhone; }
            set
            {
                if (string.Equals(_registerUserPhone, value, StringComparison.Ordinal)) return;
                _registerUserPhone = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegisterUserPhone)));
            }
        }

        public string RegisterUserPwd
        {
            get { return _registerUserPwd; }
            set
            {
                if (string.Equals(_registerUserPwd, value, StringComparison.Ordinal)) return;
                _registerUserPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegisterUserPwd)));
            }
        }

        public string ConfirmRegisterPwd
        {
            get { return _confirmRegisterPwd; }
            set
            {
                if (string.Equals(_confirmRegisterPwd, value, StringComparison.Ordinal)) return;
                _confirmRegisterPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConfirmRegisterPwd)));
            }
        }

        public string RegisterSmsCode
        {
            get { return _registerSmsCode; }
            set
            {
                if (string.Equals(_registerSmsCode, value, StringComparison.Ordinal)) return;
                _registerSmsCode = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegisterSmsCode)));
            }
        }

        public string RegisterErrorMessage
        {
            get { return _registerErrorMessage; }
            set
            {
                if (string.Equals(_registerErrorMessage, value, StringComparison.Ordinal)) return;
                _registerErrorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RegisterErrorMessage)));
            }
        }

        #endregion Register

        #region Common

        public bool IsLoginPageChecked
        {
            get { return _isLoginPageChecked; }
            set
            {
                if (_isLoginPageChecked == value) return;
                _isLoginPageChecked = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoginPageChecked)));
            }
        }

        public bool RememberPwd
        {
            get { return _rememberPwd; }
            set
            {
                if (_rememberPwd == value) return;
                _rememberPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RememberPwd)));
            }
        }

        /// <summary>
        /// Switching between password and SMS login clears any error left by the other mode. The
        /// message is cleared only when the mode actually changes.
        /// </summary>
        public bool IsLoginByPassword
        {
            get
            {
                return isLoginByPassword;
            }

            set
            {
                if (isLoginByPassword == value) return;
                isLoginByPassword = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoginByPassword)));

                // 清空上一个登录的错误信息
                LoginErrorMessage = string.Empty;
            }
        }

        /// <summary>
        /// The conductor that hosts this page. Login calls TryClose on it, so it must be assigned
        /// before a login succeeds.
        /// </summary>
        public IScreen ParentView
        {
            get { return this._parentView; }
            set
            {
                if (Equals(this._parentView, value)) return;
                this._parentView = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParentView)));
            }
        }

        /// <summary>
        /// Calls to this method are dropped at compile time unless the DEV symbol is defined. When
        /// kept, it starts a login without awaiting it, provided auto-enter is on and both
        /// credentials are filled in.
        /// </summary>
        [Conditional("DEV")]
        private void DevAutoEnterMeeting()
        {
            if (Bag.AutoEnterMeeting && !string.IsNullOrEmpty(LoginUserPhone) && !string.IsNullOrEmpty(LoginUserPwd))
            {
                Login();
            }
        }

        #endregion Common

        /// <summary>
        /// Refills the saved phone each time the page becomes active, and the password too if it
        /// was remembered.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            LoadUserInfo();
        }

        /// <summary>
        /// The chosen login check returns before anything is awaited. A false result leaves the
        /// page open with its error message set. The SDK is initialized only while
        /// GlobalVars.HasInitTim is false, then IM login runs. Only after both finish is the
        /// meeting-entry window shown and the parent closed.
        /// </summary>
        public async Task Login()
        {
            bool result = IsLoginByPassword ? LoginByPassword() : LoginBySmsCode();
            if (result)
            {
                if (!GlobalVars.HasInitTim)
                {
                    await TrySdkInitializeAsync();
                }
                await TryLoginIM();
                GlobalVars.IsCasualJoinMeeting = false;
                windowManager.ShowWindow(intoMeetingViewModel);
                ParentView.TryClose();
            }
        }

        /// <summary>
        /// Any failure, from validation or from the service, clears the password and unticks
        /// RememberPwd. The saved file is updated only when httpAccessor.Login returns without
        /// throwing.
        /// </summary>
        private bool LoginByPassword()
        {
            (bool result, string errMsg) = ValidatePwd(LoginUserPhone, LoginUserPwd);
            if (!result)
            {
                LoginErrorMessage = errMsg;
                ResetUserInfo();
                return false;
            }

            // LoginType is set to Password whatever loginType holds. The password is hashed
            // because loginType equals Password.
            UserLoginInput loginInput = new()
            {
                UserName = LoginUserPhone,
                Password = loginType == UserLoginType.Password ? MD5Helper.MakeSign(LoginUserPwd) : LoginUserPwd,
                LoginType = UserLoginType.Password,
                ELabUserType = ELabUserType.LiveMaster // 直播端
            };

            try
            {
                httpAccessor.Login(loginInput);
                UpdateUserInfo();
            }
            catch (WebException wex)
            {
                // Network failures get a fixed connection message instead of the exception text.
                // The specific catches must stay above the general Exception catch for C# to
                // compile.
                logger.Error(wex);
                LoginErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
                ResetUserInfo();
                return false;
            }
            catch (HttpResposeStatusException httpExp)
            {
                logger.Error(httpExp);
                LoginErrorMessage = httpExp.Message;
                ResetUserInfo();
                return false;
            }
            catch (Exception exp)
            {
                logger.Error(exp.Message);
                LoginErrorMessage = exp.Message;
                ResetUserInfo();
                return false;
            }

            return true;
        }

        /// <summary>
        /// A validation failure keeps the typed code, while a service failure clears it, so a fresh
        /// code must be entered. Unlike the password path, success does not call UpdateUserInfo, so
        /// the stored phone and password stay as they were.
        /// </summary>
        private bool LoginBySmsCode()
        {
            (bool result, string errMsg) = ValidateSmsCode(LoginUserPhone, LoginSmsCode);
            if (!result)
            {
                LoginErrorMessage = errMsg;
                return false;
            }

            SmsLoginDto smsLogin = new SmsLoginDto()
            {
                userPhone = LoginUserPhone,
                smsCode = LoginSmsCode,
                elabUser = 1
            };

            try
            {
                httpAccessor.SmsLogin(smsLogin);
            }
            catch (WebException wex)
            {
                logger.Error(wex);
                LoginErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
                LoginSmsCode = string.Empty;
                return false;
            }
            catch (HttpResposeStatusException httpExp)
            {
                logger.Error(httpExp);
                LoginErrorMessage = httpExp.Message;
                LoginSmsCode = string.Empty;
                return false;
            }
            catch (Exception exp)
            {
                logger.Error(exp.Message);
                LoginErrorMessage = exp.Message;
                LoginSmsCode = string.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order, and the first failure sets RegisterErrorMessage and stops. The
        /// order is: phone and password present, phone format, password pattern, matching
        /// confirmation, SMS code present.
        /// </summary>
        public async Task Register()
        {
            (bool result, string errMsg) = ValidatePwd(RegisterUserPhone, RegisterUserPwd);
            if (!result)
            {
                RegisterErrorMessage = errMsg;
                return;
            }

            // Six to sixteen characters, each a letter, a digit or one of ~!@#$%^&*. For example,
            // "abc123" passes, "abc12" is too short and "abc_123" fails on the underscore.
            string pdPattern = @"^[a-zA-Z0-9~!@#$%^&*]{6,16}$";

            if (!Regex.IsMatch(RegisterUserPwd, pdPattern))
            {
                RegisterErrorMessage = "密码须为6至16位的数字、字母或符号";
                return;
            }

            if (RegisterUserPwd != ConfirmRegisterPwd)
            {
                RegisterErrorMessage = "两次输入密码不匹配";
                return;
            }
            if (string.IsNullOrEmpty(RegisterSmsCode))
            {
                RegisterErrorMessage = "验证码不能为空";
                return;
            }

            // Only the password is hashed; the confirmation was compared against the plain text
            // above.
            UserRegisterDto user = new UserRegisterDto()
            {
                userPhone = RegisterUserPhone,
                pwd = loginType == UserLoginType.Password ? MD5Helper.MakeSign(RegisterUserPwd) : RegisterUserPwd,
                userType = 1,
                smsCode = RegisterSmsCode
            };
            try
            {
                var data = await httpAccessor.Register(user);
                // A false result from the service sets no message and leaves every field as typed.
                if (data)
                {
                    // The plain password goes into the login form so the user can log in at once.
                    // RegisterSmsCode is not cleared.
                    LoginUserPhone = RegisterUserPhone;
                    LoginUserPwd = RegisterUserPwd;

                    RegisterUserPhone = string.Empty;
                    RegisterUserPwd = string.Empty;
                    ConfirmRegisterPwd = string.Empty;
                    RegisterErrorMessage = "注册成功，即将转到登录界面";
                    // The one-second delay keeps the success message visible before
                    // IsLoginPageChecked is set back to true.
                    await Task.Delay(1000);

                    IsLoginPageChecked = true;
                }
            }
            catch (WebException wex)
            {
                logger.Error(wex);
                RegisterErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
                RegisterErrorMessage = rex.Message;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                RegisterErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Returns (false, message) for the first failing check and (true, empty string) when all
        /// pass. The phone must be exactly eleven digits, start with 1 and have 3 to 9 as its
        /// second digit. "13812345678" passes, but "12812345678" and the ten-digit "1381234567" do
        /// not. The password is only checked for being non-empty here; Register applies its pattern
        /// separately.
        /// </summary>
        public (bool, string) ValidatePwd(string phone, string pwd)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return (false, "手机号不能为空");
            }

            bool checkPhoneResult = Regex.IsMatch(phone, @"^1[3456789]\d{9}$");
            if (!checkPhoneResult)
            {
                return (false, "请输入正确手机号");
            }

            if (string.IsNullOrEmpty(pwd))
            {
                return (false, "密码不能为空");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// Uses the same phone rules as ValidatePwd, followed by a non-empty check on the SMS code.
        /// </summary>
        public (bool, string) ValidateSmsCode(string phone, string smsCode)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return (false, "手机号不能为空");
            }

            bool checkPhone = Regex.IsMatch(phone, @"^1[3456789]\d{9}$");
            if (!checkPhone)
            {
                return (false, "请输入正确手机号");
            }

            if (string.IsNullOrEmpty(smsCode))
            {
                return (false, "验证码不能为空");
            }

            return (true, string.Empty);
        }

        /// <summary>
        /// The password field is filled only when the stored record has RememberPwd set, and a null
        /// record leaves the fields untouched. Read errors are logged and ignored, so the page
        /// still opens.
        /// </summary>
        private void LoadUserInfo()
        {
            try
            {
                var userInfo = loginStorage.Get();
                if (userInfo != null)
                {
                    LoginUserPhone = userInfo.UserPhone;
                    RememberPwd = userInfo.RememberPwd;
                    if (userInfo.RememberPwd)
                    {
                        LoginUserPwd = userInfo.Password;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// The phone is always stored. The password is stored only when RememberPwd is on;
        /// otherwise an empty string replaces any earlier saved password. Write errors are logged
        /// and do not fail the login.
        /// </summary>
        private void UpdateUserInfo()
        {
            try
            {
                var loginData = new LoginStorageData
                {
                    UserPhone = LoginUserPhone,
                    RememberPwd = RememberPwd,
                    Password = RememberPwd ? LoginUserPwd : string.Empty,
                };
                loginStorage.Put(loginData);
            }
            catch (Exception e)
            {
                logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Clears the typed password and unticks RememberPwd without touching the stored file. It
        /// is called after a failed password login and by LoginViewModel.NavigateToLoginWithReset.
        /// </summary>
        public void ResetUserInfo()
        {
            RememberPwd = false;
            LoginUserPwd = string.Empty;
        }
    }
}
