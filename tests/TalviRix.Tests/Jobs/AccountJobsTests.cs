/*
 * Drives login, registration, password reset, casual join and the kick-off through container-built
 * view models against the fixture server. The tests check the pages' messages and the user held by
 * the HttpAccessor. Scope builds a new container for each test and points Caliburn's IoC at it.
 * Its accessors are single instances, so every page from one scope shares one HttpAccessor.
 * Helpers from Steps (SignedIn, SmsCode, NewMeeting, Join, Until, ClientOf) prepare accounts,
 * codes and meetings on the server before the pages act. Shown windows are read from the recording
 * window manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Client.Extensions;
using TalviRix.Client.Views.Logins;
using TalviRix.Elder;
using TalviRix.Framework.Interface;
using TalviRix.Tests.Server;
using TImSdk;
using Xunit;
using static TalviRix.Tests.Server.Steps;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// Account and entry, through the login pages' view models made by the container as
    /// the bootstrapper registers them, against the server and IM stand-ins, up to where a window
    /// would open (the window manager here records what it is asked to show). Under Mono these
    /// parts touch WPF and are not run: LoginModuleAbstract.TrySdkInitializeAsync and TryLoginIM
    /// name MessageBoxImage (their failure alert), so LoginPageViewModel.Login and
    /// JoinMeetingPageViewModel.JoinMeeting stop there with a TypeLoadException; the login is run
    /// through LoginByPassword/LoginBySmsCode (what Login calls first) and the steps after it
    /// through the accessors they call, in their order. The SMS buttons (SendSms takes a Button;
    /// HttpAccessor.LoginSendAsync below them is run), every alert and confirm (WindowAccessor shows
    /// a MessageBox; Logout confirms first, so logging out is tested as the switch of account on the
    /// one HttpAccessor that Logout leaves signed in) and the room windows a casual join opens are not run.
    /// The kick-off's second login is made by another client of the same user, speaking to the IM stand-in
    /// directly.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class AccountJobsTests
    {
        private readonly ServerFixture server;

        public AccountJobsTests(ServerFixture server) => this.server = server;

        /// <summary>
        /// Records the root model of each window or dialog instead of showing it. ShowDialog
        /// answers true, as if the dialog were accepted.
        /// </summary>
        private class Windows : IWindowManager
        {
            public readonly List<object> Shown = new List<object>();

            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Shown.Add(rootModel);
                return true;
            }

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => Shown.Add(rootModel);
        }

        /// <summary>
        /// A parent screen whose TryClose only records the call, so a test can see whether a page
        /// would have closed its window.
        /// </summary>
        private class LoginWindow : Screen
        {
            public bool Closed;

            public override void TryClose(bool? dialogResult = null) => Closed = true;
        }

        /// <summary>
        /// An IntoMeetingViewModel whose TryClose only records the call, so the kick-off test can
        /// check that the lobby would close.
        /// </summary>
        private class Lobby : IntoMeetingViewModel
        {
            public bool Closed;

            /// <summary>
            /// Autofac fills every argument from Scope's registrations, and they go straight to the
            /// base constructor.
            /// </summary>
            public Lobby(IWindowManager w, HttpAccessor h, JoinMeetingViewModel j, CreateMeetingViewModel c, KickedOfflineViewModel k, TrtcAccessor t, WindowAccessor a, AddMeetingMembersSetingViewModel m)
                : base(w, h, j, c, k, t, a, m) { }

            public override void TryClose(bool? dialogResult = null) => Closed = true;
        }

        private readonly Windows windows = new Windows();

        private IContainer Scope()
        {
            // The client must point at the fixture before the container builds any accessor.
            server.PointClientAtMe();
            var builder = new ContainerBuilder();
            // The test's own recorder is registered as the instance, so assertions see every
            // window a page asks for.
            builder.RegisterInstance(windows).As<IWindowManager>();
            // Single instances mean that every page and view model in this container shares one
            // window, HTTP and TRTC accessor, and so one signed-in user.
            builder.RegisterType<WindowAccessor>().SingleInstance();
            builder.RegisterType<HttpAccessor>().SingleInstance();
            builder.RegisterType<TrtcAccessor>().SingleInstance();
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<HomePageViewModel>();
            builder.RegisterType<LoginPageViewModel>();
            builder.RegisterType<JoinMeetingPageViewModel>();
            builder.RegisterType<FindPwdPageViewModel>();
            builder.RegisterType<AddMeetingMembersSetingViewModel>();
            // Code that asks for IntoMeetingViewModel gets a Lobby, and the test can resolve Lobby
            // itself.
            builder.RegisterType<Lobby>().As<IntoMeetingViewModel>().AsSelf();
            builder.RegisterType<JoinMeetingViewModel>();
            builder.RegisterType<CreateMeetingViewModel>();
            builder.RegisterType<KickedOfflineViewModel>();
            var container = builder.Build();
            // IoC.GetInstance is global, so each Scope call redirects view models that resolve
            // through IoC to the newest container.
            IoC.GetInstance = (type, key) => container.Resolve(type);
            return container;
        }

        private static LoginPageViewModel LoginPage(IContainer scope, LoginWindow parent)
        {
            var page = scope.Resolve<LoginPageViewModel>();
            // The parent is set before activation, and the activation fills the remembered phone
            // and password that the first test reads back.
            page.ParentView = parent;
            ((IScreen)page).Activate();
            return page;
        }

        /// <summary>What Login() runs before the SDK and IM steps: LoginByPassword or LoginBySmsCode.</summary>
        private static bool SignIn(LoginPageViewModel page) =>
            (bool)typeof(LoginPageViewModel).GetMethod(page.IsLoginByPassword ? "LoginByPassword" : "LoginBySmsCode", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);

        [Fact]
        public async Task Password_login_remembers_the_user_and_readies_SDK_and_IM()
        {
            var scope = Scope();
            // SignedIn prepares the account on the server; the abc123 used below is the password
            // it signs in with.
            await SignedIn(server, "13600000001");
            var page = LoginPage(scope, new LoginWindow());
            page.LoginUserPhone = "13600000001";
            page.LoginUserPwd = "abc123";
            // Remembering the password is what lets a later page show the same phone and password.
            page.RememberPwd = true;
            Assert.True(SignIn(page));
            var http = scope.Resolve<HttpAccessor>();
            Assert.Equal("13600000001", http.TalviRixUser.UserPhone);

            // TrySdkInitializeAsync and TryLoginIM, step by step.
            var sdk = await http.PullInitialize(new TalviRixInitialize { UserGuid = http.TalviRixUser.UserGuId });
            TimSdkExtension.Config(sdk.IMUserSign, sdk.SdkAppId);
            scope.Resolve<TrtcAccessor>().Config(sdk.TRTCUserSign, sdk.SdkAppId);
            // Init runs only after Config has set the sign and app ID, the order
            // TrySdkInitializeAsync uses.
            TimSdkExtension.InitTim();
            // The user's GUID serves as both login arguments for IM.
            Assert.Equal(0, TImSdkService.GetInstance.Login(http.TalviRixUser.UserGuId, http.TalviRixUser.UserGuId).Code);

            // A new page from the same container reads back the remembered credentials when it is
            // activated.
            var next = LoginPage(scope, new LoginWindow());
            Assert.Equal("13600000001", next.LoginUserPhone);
            Assert.Equal("abc123", next.LoginUserPwd);
        }

        [Fact]
        public async Task A_refused_or_unreachable_login_shows_why_and_forgets_the_password()
        {
            var scope = Scope();
            await SignedIn(server, "13600000002");
            var parent = new LoginWindow();
            var page = LoginPage(scope, parent);
            page.LoginUserPhone = "13600000002";
            page.LoginUserPwd = "wrong1";
            page.RememberPwd = true;
            // Login stops at the refused password, before the WPF steps, so here it can be awaited
            // whole.
            await page.Login();
            Assert.Equal("用户名密码错误", page.LoginErrorMessage);
            // A refused password turns off remembering and clears the stored password.
            Assert.False(page.RememberPwd);
            Assert.Equal("", page.LoginUserPwd);

            // With no server listening on that local port, the next login fails to connect instead
            // of being refused.
            scope.Resolve<HttpAccessor>().ApiAddress = new System.Uri("http://127.0.0.1:1/");
            page.LoginUserPwd = "abc123";
            await page.Login();
            Assert.Equal("无法连接远程服务器，请检查连接或稍后再试。", page.LoginErrorMessage);
            // Neither failure opens a window or closes the login window.
            Assert.Empty(windows.Shown);
            Assert.False(parent.Closed);
        }

        [Fact]
        public async Task Sms_login_signs_in_and_a_wrong_code_is_cleared()
        {
            var scope = Scope();
            await SignedIn(server, "13600000003");
            var page = LoginPage(scope, new LoginWindow());
            page.IsLoginByPassword = false;
            page.LoginUserPhone = "13600000003";
            var http = scope.Resolve<HttpAccessor>();
            // The code is sent through the accessor, because the page's SendSms needs a WPF
            // Button.
            Assert.True(await http.LoginSendAsync(new SmsSendInputDto { userPhone = "13600000003", smsType = (int)SmsType.Login }));
            // A code in the wrong form is refused, and the page then clears the code field.
            page.LoginSmsCode = "000000x";
            await page.Login();
            Assert.Equal("验证码不正确", page.LoginErrorMessage);
            Assert.Equal("", page.LoginSmsCode);
            Assert.Empty(windows.Shown);

            // SmsCode reads the code the server issued for this phone, so the second attempt signs
            // in.
            page.LoginSmsCode = SmsCode(server, "13600000003");
            Assert.True(SignIn(page));
            Assert.Equal("13600000003", http.TalviRixUser.UserPhone);
        }

        [Fact]
        public async Task Register_fills_the_login_form_and_a_taken_phone_is_refused()
        {
            var scope = Scope();
            var page = LoginPage(scope, new LoginWindow());
            // Switching the tab to registration; a successful Register switches it back.
            page.IsLoginPageChecked = false;
            page.RegisterUserPhone = "13600000004";
            page.RegisterUserPwd = page.ConfirmRegisterPwd = "abc123";
            await scope.Resolve<HttpAccessor>().LoginSendAsync(new SmsSendInputDto { userPhone = "13600000004", smsType = (int)SmsType.Register });
            page.RegisterSmsCode = SmsCode(server, "13600000004");
            // A successful registration switches back to the login tab and copies the phone into
            // the login form.
            await page.Register();
            Assert.Equal("注册成功，即将转到登录界面", page.RegisterErrorMessage);
            Assert.True(page.IsLoginPageChecked);
            Assert.Equal("13600000004", page.LoginUserPhone);
            Assert.True(SignIn(page));
            Assert.Equal("13600000004", scope.Resolve<HttpAccessor>().TalviRixUser.UserPhone);

            // Registering the same phone again is refused even with a matching password pair.
            page.RegisterUserPhone = "13600000004";
            page.RegisterUserPwd = page.ConfirmRegisterPwd = "abc123";
            await page.Register();
            Assert.Equal("手机号已经存在", page.RegisterErrorMessage);
        }

        [Fact]
        public async Task A_reset_password_replaces_the_old_one_and_returns_to_login()
        {
            var scope = Scope();
            await SignedIn(server, "13600000005");
            var login = scope.Resolve<LoginViewModel>();
            // The retrieve page is read from a private field, so the test fills the same instance
            // that NavigateToRetrieve shows.
            var find = (FindPwdPageViewModel)login.GetType().GetField("findPwdPageViewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(login);
            login.NavigateToRetrieve();
            find.RetrieveUserPhone = "13600000005";
            find.RetrieveUserPwd = find.ConfirmRetrievePwd = "new456";
            await scope.Resolve<HttpAccessor>().LoginSendAsync(new SmsSendInputDto { userPhone = "13600000005", smsType = (int)SmsType.FindPwd });
            find.RetrieveSmsCode = SmsCode(server, "13600000005");
            await find.Retrieve();
            Assert.Equal("设置密码成功，即将转到登录界面", find.RetrieveErrorMessage);
            // A successful reset makes a login page the active item again.
            Assert.IsType<LoginPageViewModel>(login.ActiveItem);

            var page = (LoginPageViewModel)login.ActiveItem;
            // This page comes from LoginViewModel rather than from LoginPage, so it gets its
            // parent here.
            page.ParentView = new LoginWindow();
            page.LoginUserPhone = "13600000005";
            page.LoginUserPwd = "abc123";
            // After the reset, the old password is refused and only the new one signs in.
            Assert.False(SignIn(page));
            Assert.Equal("用户名密码错误", page.LoginErrorMessage);
            page.LoginUserPwd = "new456";
            Assert.True(SignIn(page));
            Assert.Equal("13600000005", scope.Resolve<HttpAccessor>().TalviRixUser.UserPhone);
        }

        [Fact]
        public async Task Casual_join_signs_in_by_room_number_and_password_and_joins()
        {
            var scope = Scope();
            var meet = await NewMeeting(await SignedIn(server, "13600000006", 30));
            var page = scope.Resolve<JoinMeetingPageViewModel>();
            var parent = new LoginWindow();
            page.ParentView = parent;
            var http = scope.Resolve<HttpAccessor>();
            page.CasualUserName = "13600000007";
            page.CasualLocalIs = false;
            page.CasualNickName = "来宾";
            page.CasualMeetRoomNo = meet.MeetRoomNo.ToString();
            // The first attempt uses a meeting password other than the room's, so it fails before
            // any sign-in.
            page.CasualMeetPwd = "1357";
            await http.LoginSendAsync(new SmsSendInputDto { userPhone = "13600000007", smsType = (int)SmsType.Login });
            page.CasualSmsCode = SmsCode(server, "13600000007");
            await page.JoinMeeting();
            Assert.Equal("房间号不正确或会议密码错误", page.ErrorMessage);

            // A phone the server has not seen join needs the code sent to it.
            page.CasualMeetPwd = "2468";
            // With the right meeting password but a wrong code, the join fails and the accessor
            // stays signed out.
            page.CasualSmsCode = "000000";
            await page.JoinMeeting();
            Assert.Equal("验证码不正确", page.ErrorMessage);
            Assert.Null(http.TalviRixUser);

            page.CasualSmsCode = SmsCode(server, "13600000007");
            // The code the server sent signs the guest in, and the room number field is kept as
            // entered.
            await page.JoinMeeting();
            Assert.Equal("13600000007", http.TalviRixUser.UserPhone);
            Assert.Equal(meet.MeetRoomNo.ToString(), page.CasualMeetRoomNo);

            // After the SDK and IM steps, JoinMeeting goes on with these calls, in this order.
            await http.MeetSelectSecretaryAsync(meet.MeetId);
            // Join records the guest as a member whose ID is the user's GUID and whose role is
            // Guests1.
            var member = await Join(http, await http.GetMeetingAsync(meet.MeetId));
            Assert.Equal(meet.MeetId, http.Meeting.MeetId);
            Assert.Equal(http.TalviRixUser.UserGuId, member.MeetMembersId);
            Assert.Equal(CustomMembers.Guests1, member.GetMemberRole());

            // Once in, the page stores the phone (past the SDK steps, not run here) and from then on
            // sends "000000" as its code; the server lets a phone that joined with a right code in again.
            var again = await ClientOf(server).TalviRixSmsSignInAsync(new TalviRix_Casualuser { CasualUserName = "13600000007", CasualNickName = "来宾", CasualMeetRoomNo = meet.MeetRoomNo, CasualMeetPwd = 2468, CasualSmsCode = "000000" });
            Assert.Equal(meet.MeetId, again.CasualMeetId);
        }

        [Fact]
        public async Task Logging_in_again_switches_the_account_of_the_one_accessor()
        {
            var scope = Scope();
            // Only the first account gets a meeting, so the empty list at the end shows that the
            // accessor now acts for the second account.
            var owner = await SignedIn(server, "13600000008", 30);
            await NewMeeting(owner);
            await SignedIn(server, "13600000009");
            var http = scope.Resolve<HttpAccessor>();
            foreach (var phone in new[] { "13600000008", "13600000009" })
            {
                var page = LoginPage(scope, new LoginWindow());
                page.LoginUserPhone = phone;
                page.LoginUserPwd = "abc123";
                // Each sign-in replaces the accessor's user in place; no new accessor is made.
                Assert.True(SignIn(page));
                Assert.Equal(phone, http.TalviRixUser.UserPhone);
            }
            Assert.Empty(await http.MyMettingsAsync());
        }

        [Fact]
        public async Task A_login_of_the_same_user_elsewhere_kicks_this_one_which_asks_then_shows_login_and_closes_the_lobby()
        {
            var scope = Scope();
            var http = await SignedIn(server, "13600000010");
            // This client's user is logged in to IM before the lobby is activated.
            await server.ImLogin(http);
            var lobby = scope.Resolve<Lobby>();
            ((IScreen)lobby).Activate();
            // The same user logs in to IM from another client, which kicks this one.
            server.ImPeer(http);
            // The kick arrives on its own, so the test polls until the kicked-offline dialog has
            // been recorded.
            await Until(() => windows.Shown.Count == 1);
            var kicked = Assert.IsType<KickedOfflineViewModel>(windows.Shown.Single());
            // The lobby stays open until the user answers the dialog.
            Assert.False(lobby.Closed);
            // Submitting shows the login window and closes the lobby, in that order of recorded
            // windows.
            kicked.Submit();
            Assert.IsType<LoginViewModel>(windows.Shown.Last());
            Assert.True(lobby.Closed);

            ((IScreen)lobby).Deactivate(true);
            new EventServer().KickedOffline();
            Assert.Equal(2, windows.Shown.Count);
        }
    }
}
