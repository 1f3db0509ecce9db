using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LiteDB;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Models;
using TalviRix.Elder;
using TalviRix.Framework.Exceptions;
using TalviRix.Tests.Server;
using Xunit;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// Issue 7: the client's HttpAccessor, made from the settings as the program makes it, against
    /// the backend stand-in: accounts, casual join, meetings and members, templates, stream
    /// settings and the WebSocket relay between two members.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class HttpAccessorJobsTests
    {
        private readonly ServerFixture server;

        public HttpAccessorJobsTests(ServerFixture server) => this.server = server;

        internal static HttpAccessor Client(ServerFixture server)
        {
            server.PointClientAtMe();
            return new HttpAccessor();
        }

        internal static string Code(ServerFixture server, string phone) => (string)server.Get("test/sms/" + phone)["data"];

        /// <summary>Registers the phone (password "abc123") through the accessor and logs it in.</summary>
        internal static async Task<HttpAccessor> SignedIn(ServerFixture server, string phone, bool administrator = false)
        {
            var client = Client(server);
            Assert.True(await client.LoginSendAsync(new SmsSendInputDto { userPhone = phone, smsType = (int)SmsType.Register }));
            Assert.True(await client.Register(new UserRegisterDto { userPhone = phone, pwd = MD5Helper.MakeSign("abc123"), userType = 1, smsCode = Code(server, phone) }));
            if (administrator)
                server.Post("test/authorize", new { userPhone = phone, days = 30 });
            client.Login(new UserLoginInput { UserName = phone, Password = MD5Helper.MakeSign("abc123"), LoginType = UserLoginType.Password, ELabUserType = ELabUserType.LiveMaster });
            return client;
        }

        /// <summary>HttpAccessor.JoinMeetingAsync (internal to the client).</summary>
        internal static Task<TalviRix_MeetingMembersInfo> Join(HttpAccessor client, TalviRix_Meeting meet) =>
            (Task<TalviRix_MeetingMembersInfo>)typeof(HttpAccessor).GetMethod("JoinMeetingAsync", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, new object[] { meet });

        internal static Task<TalviRix_Meeting> NewMeeting(HttpAccessor owner) => owner.UserNewMeetingAsync(new TalviRix_CreateMeeting
        {
            MeetTitle = "周会", MeetOrigin = "o", Title = "t", MeetPwd = "2468", MeetStatus = CustomStatus.MeetNotlive,
            StartTime = DateTime.Now.AddHours(1), EndTime = DateTime.Now.AddHours(2),
        });

        [Fact]
        public async Task Register_then_password_login_then_SDK_initialize()
        {
            var client = await SignedIn(server, "13700000001");
            Assert.Equal("13700000001", client.TalviRixUser.UserPhone);
            Assert.False(string.IsNullOrEmpty(client.TalviRixUser.Token));

            var sdk = await client.PullInitialize(new TalviRixInitialize { UserGuid = client.TalviRixUser.UserGuId });
            Assert.NotEqual(0, sdk.SdkAppId);
            Assert.False(string.IsNullOrEmpty(sdk.IMUserSign));
            Assert.False(string.IsNullOrEmpty(sdk.TRTCUserSign));
            Assert.Same(sdk, client.Initialize);
        }

        [Fact]
        public async Task Sms_login_and_wrong_credentials_give_their_messages()
        {
            var client = await SignedIn(server, "13700000002");
            var user = client.TalviRixUser;
            Assert.Equal("用户名密码错误", Assert.Throws<HttpResposeStatusException>(() => client.Login(new UserLoginInput { UserName = "13700000002", Password = MD5Helper.MakeSign("other") })).Message);
            Assert.Equal("用户不存在", Assert.Throws<HttpResposeStatusException>(() => client.Login(new UserLoginInput { UserName = "13799999999", Password = "x" })).Message);
            Assert.Same(user, client.TalviRixUser);

            await client.LoginSendAsync(new SmsSendInputDto { userPhone = "13700000002", smsType = (int)SmsType.Login });
            Assert.Equal("S00001", Assert.Throws<HttpResposeStatusException>(() => client.SmsLogin(new SmsLoginDto { userPhone = "13700000002", smsCode = "x", elabUser = 1 })).StatusCode);
            var sms = Client(server).SmsLogin(new SmsLoginDto { userPhone = "13700000002", smsCode = Code(server, "13700000002"), elabUser = 1 });
            Assert.Equal(user.UserGuId, sms.UserGuId);
        }

        [Fact]
        public async Task Casual_join_by_number_and_password()
        {
            var meet = await NewMeeting(await SignedIn(server, "13700000003", true));
            var guest = Client(server);
            var wrong = new TalviRix_Casualuser { CasualUserName = "13700000004", CasualNickName = "客", CasualMeetRoomNo = meet.MeetRoomNo, CasualMeetPwd = 1357 };
            Assert.Equal("M00001", (await Assert.ThrowsAsync<HttpResposeStatusException>(() => guest.TalviRixSmsSignInAsync(wrong))).StatusCode);
            Assert.Null(guest.TalviRixUser);

            wrong.CasualMeetPwd = 2468;
            var joined = await guest.TalviRixSmsSignInAsync(wrong);
            Assert.Equal(meet.MeetId, joined.CasualMeetId);
            Assert.Equal("13700000004", guest.TalviRixUser.UserPhone);
            Assert.Equal(joined.Token, guest.TalviRixUser.Token);
            Assert.Equal(guest.TalviRixUser.UserGuId, (await Join(guest, await guest.GetMeetingAsync(meet.MeetId))).MeetMembersId);
        }

        [Fact]
        public async Task An_administrator_runs_a_meeting_from_creation_to_history()
        {
            var owner = await SignedIn(server, "13700000005", true);
            var meet = await NewMeeting(owner);
            Assert.Contains(meet.MeetId, (await owner.MyMettingsAsync()).Select(m => m.MeetId));
            var host = await Join(owner, meet);
            Assert.Equal(CustomMembers.Compere, host.GetMemberRole());
            Assert.Same(meet, owner.Meeting);

            var guest = Client(server);
            await guest.TalviRixSmsSignInAsync(new TalviRix_Casualuser { CasualUserName = "13700000006", CasualMeetRoomNo = meet.MeetRoomNo, CasualMeetPwd = 2468 });
            var member = await Join(guest, meet);
            await owner.MeetSelectSecretaryAsync();
            Assert.Equal(new[] { host.MeetMembersId, member.MeetMembersId }, owner.OrderedMeetMembers.Select(m => m.MeetMembersId));

            Assert.True(await owner.UpdateUserMeetingNickNameAsync(new TalviRix_NickName { MeetId = meet.MeetId, GuestGuid = member.MeetMembersId, MeetingNickName = "嘉宾甲" }));
            await owner.Guest1SetTopAsync(meet.MeetId, host.MeetMembersId, host.MeetMembersId, member.MeetMembersId, null);
            await owner.MeetSelectSecretaryAsync();
            Assert.Equal(new[] { "嘉宾甲", host.meetName }, owner.OrderedMeetMembers.Select(m => m.meetName));

            Assert.Equal(1, await owner.UpdateMeeting(meet.MeetId, meet.IMGroupId, CustomMeeting.StopMeeting));
            Assert.DoesNotContain(meet.MeetId, (await owner.MyMettingsAsync()).Select(m => m.MeetId));
            Assert.Contains(meet.MeetId, (await owner.MeetingHistoryAsync()).Select(m => m.MeetId));
        }

        [Fact]
        public async Task Templates_are_saved_listed_updated_and_deleted()
        {
            var owner = await SignedIn(server, "13700000007", true);
            var meet = await NewMeeting(owner);
            var template = new TemplateInfo { Id = ObjectId.NewObjectId(), Name = "开场", MeetId = meet.MeetId, BackgroundImage = "bg.png" };
            template.Materials.Add(new TextMaterialInfo { Id = Guid.NewGuid(), Name = "标题", FontSize = 24, X = 10, Y = 20, Width = 300, Height = 40 });
            await owner.InsertTemplateElement(template);
            var listed = (await owner.MettingTemplateAsync(meet.MeetId)).Single().ToTemplateInfo();
            Assert.Equal(template.Id, listed.Id);
            Assert.Equal(24, ((TextMaterialInfo)listed.Materials.Single()).FontSize);

            template.Name = "结束";
            await owner.UpdateTemplateElement(template);
            Assert.Equal("结束", (await owner.MettingTemplateAsync(meet.MeetId)).Single().TemplateName);

            await owner.DeleteTemplateElement(template);
            Assert.Empty(await owner.MettingTemplateAsync(meet.MeetId));
        }

        [Fact]
        public async Task Stream_address_and_countdown_are_kept()
        {
            var client = await SignedIn(server, "13700000008");
            Assert.True(await client.UpdateSertamAddressAsync(new TalviRix_StreamAddress { StreamAddress = "rtmp://127.0.0.1/live/a" }));
            Assert.Equal("rtmp://127.0.0.1/live/a", (await client.SelectSertamAddressAsync()).StreamAddress);
            Assert.True(await client.UpdateCountDownAsync(new TalviRix_CountDown { CountDown = true, CountDownTime = 30 }));
            var countDown = await client.SelectCountDownAsync();
            Assert.True(countDown.CountDown);
            Assert.Equal(30, countDown.CountDownTime);
        }

        [Fact]
        public async Task A_command_sent_by_one_member_reaches_the_other()
        {
            var owner = await SignedIn(server, "13700000009", true);
            var meet = await NewMeeting(owner);
            await Join(owner, meet);
            await owner.OpenWsClientAsync();
            var guest = Client(server);
            await guest.TalviRixSmsSignInAsync(new TalviRix_Casualuser { CasualUserName = "13700000010", CasualMeetRoomNo = meet.MeetRoomNo, CasualMeetPwd = 2468 });
            await Join(guest, meet);
            var received = new TaskCompletionSource<WSMessageInfo>();
            guest.WsMessageReceived += (s, e) => received.TrySetResult(e.Args);
            await guest.OpenWsClientAsync();
            try
            {
                owner.WsSendUserShutUp(guest.TalviRixUser.UserGuId, CustomCommand.CloseMike);
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
                var message = received.Task.Result;
                Assert.Equal(CustomCommand.CloseMike, message.Command);
                Assert.Equal(owner.TalviRixUser.UserGuId, message.SocketCommand.SendUserGuid);
                Assert.Equal(new[] { guest.TalviRixUser.UserGuId }, message.SocketCommand.ReceiverUserGuid);
            }
            finally
            {
                owner.CloseWsClient();
                guest.CloseWsClient();
            }
        }
    }
}
