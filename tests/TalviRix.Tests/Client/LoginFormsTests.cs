/*
 * Each theory row builds a fresh container, fills one page's fields so that the field its message
 * names is the first wrong one, awaits the page's action and compares the page's error message
 * with the expected text. Because each row is otherwise valid up to that field, the rows also pin
 * the order in which the checks run: a wrong field checked earlier would show its own message
 * instead. The Chinese strings must match the pages' texts exactly, so changing a message's
 * wording breaks these tests.
 */
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Views.Logins;
using Xunit;

namespace TalviRix.Tests.Client
{
    /// <summary>
    /// Account forms: each empty or malformed field stops the login, register, find-password and
    /// casual-join pages with its message before anything is sent. The pages are made from the
    /// container the way the bootstrapper registers their accessors.
    /// </summary>
    public class LoginFormsTests
    {
        /// <summary>
        /// Each row gets its own container, so the singleton window manager and accessors are never
        /// shared between rows.
        /// </summary>
        private static ILifetimeScope Scope()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<WindowAccessor>().SingleInstance();
            builder.RegisterType<HttpAccessor>().SingleInstance();
            builder.RegisterType<TrtcAccessor>().SingleInstance();
            return builder.Build();
        }

        /// <summary>
        /// Rows one to three take the password path and rows four and five the SMS path, and each
        /// row leaves the other path's field null. An 11-digit phone starting "13" passes the phone
        /// check, while one starting "23" fails it. In row four the phone has only ten digits and
        /// the code "123456" is filled, and the phone message is expected, so the phone is checked
        /// before the code.
        /// </summary>
        [Theory]
        [InlineData(true, "", "pwd", null, "手机号不能为空")]
        [InlineData(true, "23800000000", "pwd", null, "请输入正确手机号")]
        [InlineData(true, "13800000000", "", null, "密码不能为空")]
        [InlineData(false, "1380000000", null, "123456", "请输入正确手机号")]
        [InlineData(false, "13800000000", null, "", "验证码不能为空")]
        public async Task Login_names_the_field_that_is_wrong(bool byPassword, string phone, string pwd, string smsCode, string message)
        {
            var scope = Scope();
            var page = new LoginPageViewModel(null, scope.Resolve<IWindowManager>(), scope)
            {
                IsLoginByPassword = byPassword, LoginUserPhone = phone, LoginUserPwd = pwd, LoginSmsCode = smsCode,
            };
            await page.Login();
            Assert.Equal(message, page.LoginErrorMessage);
        }

        /// <summary>
        /// The rows set this order: phone, empty password, password rule, confirmation, code. In
        /// row two both passwords are empty and the empty-password message is expected, so
        /// emptiness is checked before the rule. In row three "abc" is three characters and fails
        /// the rule. In row four "abc123" against "abc124" reaches the match check.
        /// </summary>
        [Theory]
        [InlineData("", "abc123", "abc123", "1", "手机号不能为空")]
        [InlineData("13800000000", "", "", "1", "密码不能为空")]
        [InlineData("13800000000", "abc", "abc", "1", "密码须为6至16位的数字、字母或符号")]
        [InlineData("13800000000", "abc123", "abc124", "1", "两次输入密码不匹配")]
        [InlineData("13800000000", "abc123", "abc123", "", "验证码不能为空")]
        public async Task Register_names_the_field_that_is_wrong(string phone, string pwd, string confirm, string smsCode, string message)
        {
            var scope = Scope();
            var page = new LoginPageViewModel(null, scope.Resolve<IWindowManager>(), scope)
            {
                RegisterUserPhone = phone, RegisterUserPwd = pwd, ConfirmRegisterPwd = confirm, RegisterSmsCode = smsCode,
            };
            await page.Register();
            Assert.Equal(message, page.RegisterErrorMessage);
        }

        /// <summary>
        /// The two-character "p1" with "p2" reaches the match check here, so this page applies no
        /// length rule before it, unlike the register page.
        /// </summary>
        [Theory]
        [InlineData("", "p1", "p1", "1", "手机号不能为空")]
        [InlineData("12800000000", "p1", "p1", "1", "请输入正确手机号")]
        [InlineData("13800000000", "", "", "1", "密码不能为空")]
        [InlineData("13800000000", "p1", "p2", "1", "两次输入密码不匹配")]
        [InlineData("13800000000", "p1", "p1", "", "验证码不能为空")]
        public async Task Find_password_names_the_field_that_is_wrong(string phone, string pwd, string confirm, string smsCode, string message)
        {
            var page = new FindPwdPageViewModel(Scope())
            {
                RetrieveUserPhone = phone, RetrieveUserPwd = pwd, ConfirmRetrievePwd = confirm, RetrieveSmsCode = smsCode,
            };
            await page.Retrieve();
            Assert.Equal(message, page.RetrieveErrorMessage);
        }

        /// <summary>
        /// With knownPhone false, an empty code stops the join. With true, the code stays empty and
        /// the checks go on to the name, room number and meeting password, so a known phone skips
        /// the code check. "12a" and "45x" show that the numeric checks run only after the empty
        /// checks have passed.
        /// </summary>
        [Theory]
        [InlineData("", false, "1", "nick", "123", "456", "手机号不能为空")]
        [InlineData("138", false, "1", "nick", "123", "456", "请输入正确手机号")]
        [InlineData("13800000000", false, "", "nick", "123", "456", "验证码不能为空")]
        [InlineData("13800000000", true, "", "", "123", "456", "参会名称不能为空")]
        [InlineData("13800000000", true, "", "nick", "", "456", "会议房间号不能为空")]
        [InlineData("13800000000", true, "", "nick", "12a", "456", "会议房间号应为数字类型")]
        [InlineData("13800000000", true, "", "nick", "123", "", "会议密码不能为空")]
        [InlineData("13800000000", true, "", "nick", "123", "45x", "会议密码应为数字类型")]
        public async Task Casual_join_names_the_field_that_is_wrong(string phone, bool knownPhone, string smsCode, string nick, string roomNo, string pwd, string message)
        {
            var scope = Scope();
            var page = new JoinMeetingPageViewModel(scope, scope.Resolve<IWindowManager>())
            {
                CasualUserName = phone, CasualSmsCode = smsCode, CasualNickName = nick, CasualMeetRoomNo = roomNo, CasualMeetPwd = pwd,
            };
            page.CasualLocalIs = knownPhone;
            await page.JoinMeeting();
            Assert.Equal(message, page.ErrorMessage);
        }
    }
}
