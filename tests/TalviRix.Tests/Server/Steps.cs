using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using TalviRix.Client.Accessors;
using TalviRix.Elder;
using Xunit;

namespace TalviRix.Tests.Server
{
    /// <summary>
    /// The steps the job tests share: a client made from the settings as the program makes it,
    /// signing up and in through it, booking and joining a meeting, waiting for a condition.
    /// </summary>
    public static class Steps
    {
        private static int phones;

        /// <summary>A phone number no other test uses.</summary>
        public static string NewPhone() => "139" + Interlocked.Increment(ref phones).ToString("D8");

        /// <summary>An HttpAccessor pointed at the server (the settings are read in its constructor).</summary>
        public static HttpAccessor ClientOf(ServerFixture server, string apiAddress = null)
        {
            server.PointClientAtMe(apiAddress);
            return new HttpAccessor();
        }

        /// <summary>The last SMS code the server sent to the phone.</summary>
        public static string SmsCode(ServerFixture server, string phone) => (string)server.Get("test/sms/" + phone)["data"];

        /// <summary>
        /// Registers the phone (password "abc123") through the accessor and logs it in; with days,
        /// first makes it an administrator authorized for that many days (negative: expired).
        /// </summary>
        public static async Task<HttpAccessor> SignedIn(ServerFixture server, string phone, int? days = null)
        {
            var client = ClientOf(server);
            Assert.True(await client.LoginSendAsync(new SmsSendInputDto { userPhone = phone, smsType = (int)SmsType.Register }));
            Assert.True(await client.Register(new UserRegisterDto { userPhone = phone, pwd = MD5Helper.MakeSign("abc123"), userType = 1, smsCode = SmsCode(server, phone) }));
            if (days != null)
                server.Post("test/authorize", new { userPhone = phone, days });
            client.Login(new UserLoginInput { UserName = phone, Password = MD5Helper.MakeSign("abc123"), LoginType = UserLoginType.Password, ELabUserType = ELabUserType.LiveMaster });
            return client;
        }

        public static Task<TalviRix_Meeting> NewMeeting(HttpAccessor owner, string title = "周会") => owner.UserNewMeetingAsync(new TalviRix_CreateMeeting
        {
            MeetTitle = title, MeetOrigin = "o", Title = "t", MeetPwd = "2468", MeetStatus = CustomStatus.MeetNotlive,
            StartTime = DateTime.Now.AddHours(1), EndTime = DateTime.Now.AddHours(2),
        });

        /// <summary>HttpAccessor.JoinMeetingAsync (internal to the client), as entering a meeting calls it.</summary>
        public static Task<TalviRix_MeetingMembersInfo> Join(HttpAccessor client, TalviRix_Meeting meeting) =>
            (Task<TalviRix_MeetingMembersInfo>)typeof(HttpAccessor).GetMethod("JoinMeetingAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, new object[] { meeting });

        public static async Task Until(Func<bool> done)
        {
            for (var until = DateTime.Now.AddSeconds(10); !done(); await Task.Delay(20))
                Assert.True(DateTime.Now < until, "timed out");
        }
    }
}
