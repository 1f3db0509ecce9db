using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Caliburn.Micro;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Elder;
using TalviRix.Tests.Server;
using Xunit;
using static TalviRix.Tests.Server.Steps;

namespace TalviRix.Tests.Jobs
{
    [CollectionDefinition(nameof(LobbyJobsTests), DisableParallelization = true)]
    public class LobbyJobsCollection { }

    /// <summary>
    /// Lobby against the server stand-in, through IntoMeetingViewModel,
    /// CreateMeetingViewModel, JoinMeetingViewModel and AddMeetingMembersSetingViewModel as the
    /// program joins them; a recording WindowAccessor stands where a window would open.
    /// What touches WPF and cannot run under Mono, so is tested below that point:
    /// - IntoMeetingViewModel.CreateMeeting / NewMeeting / IntoMeeting / MeetingSeting: each
    ///   calls WindowAccessor.AlertAsync, whose signature names MessageBoxImage (and IntoMeeting
    ///   holds a MessageWindow), so the whole method fails to load. The gates they hold (only an
    ///   administrator whose authorization runs books or sets up; a meeting whose creator has
    ///   expired is not entered) are tested on the values they read (HttpAccessor.TalviRixUser,
    ///   the listed meeting's AuthorizationId) and on the server's own refusal; entry from the list is
    ///   tested on the calls it makes (MeetSelectSecretaryAsync, JoinMeetingAsync, the role).
    /// - AddMeetingMembersSetingViewModel.Submit casts to ComboBox/TextBox and EndMeeting calls
    ///   ConfirmAsync: tested through ValidatePhone and the HttpAccessor calls they make.
    /// - The rooms (LiveBroadcastViewModel, DirectorCenterViewModel) are WPF: IoC records which
    ///   one JoinMeetingViewModel asks for.
    /// The class runs alone: it sets the client's (global) settings and IoC.
    /// </summary>
    [Collection(nameof(LobbyJobsTests))]
    public class LobbyJobsTests : IClassFixture<ServerFixture>
    {
        private const string Meeting = "api/TalviRix/TalviRixMeeting/";
        private readonly ServerFixture server;

        public LobbyJobsTests(ServerFixture server) => this.server = server;

        private class Windows : WindowAccessor
        {
            public readonly List<object> Shown = new List<object>();
            public override void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => Shown.Add(rootModel);
            public override bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null) { Shown.Add(rootModel); return true; }
        }

        private static (IntoMeetingViewModel Lobby, Windows Windows, JoinMeetingViewModel Join, CreateMeetingViewModel Create) Lobby(HttpAccessor http)
        {
            var windows = new Windows();
            var join = new JoinMeetingViewModel(http, windows);
            var create = new CreateMeetingViewModel(http);
            var lobby = new IntoMeetingViewModel(windows, http, join, create, new KickedOfflineViewModel(), new TrtcAccessor(), windows, new AddMeetingMembersSetingViewModel(http, windows));
            return (lobby, windows, join, create);
        }

        [Fact]
        public async Task Lobby_lists_my_meetings_and_ended_ones_as_history()
        {
            var phone = NewPhone();
            var http = await SignedIn(server, phone, 30);
            var open = await NewMeeting(http, "open");
            var ended = await NewMeeting(http, "ended");
            server.Post(Meeting + "UpdateMeeting", new { MeetId = ended.MeetId, IMGroupId = ended.IMGroupId, customMeeting = 1 }, http.TalviRixUser.Token);

            var lobby = Lobby(http).Lobby;
            ((IScreen)lobby).Activate();
            await Until(() => lobby.MeetingHistory.Count == 1);
            Assert.Equal(phone, lobby.User.UserPhone);
            Assert.Equal(open.MeetId, lobby.MyMeetings.Single().MeetId);
            Assert.Equal(ended.MeetId, lobby.MeetingHistory.Single().MeetId);

            // A failed fetch (no one signed in) is only logged: the lists are emptied, nothing throws.
            var signedOut = Lobby(ClientOf(server)).Lobby;
            signedOut.MyMeetings.Add(open);
            await signedOut.LoadMeetingsAsync();
            Assert.Empty(signedOut.MyMeetings);
        }

        [Fact]
        public async Task Administrator_books_a_meeting_and_the_lobby_reloads()
        {
            var phone = NewPhone();
            var http = await SignedIn(server, phone);
            // What the lobby's gate (IntoMeetingViewModel.CreateMeeting, WPF alert) reads comes from
            // the server: an ordinary user first, an authorized administrator once granted.
            Assert.Equal(TalviRixManageUserType.GeneralUser, http.TalviRixUser.PowerGroup);
            Assert.Equal(TalviRixUserAuthorizationStatus.NoAuthorizationStatus, http.TalviRixUser.AuthorizationId);
            server.Post("test/authorize", new { userPhone = phone, days = 30 });
            http.Login(new UserLoginInput { UserName = phone, Password = MD5Helper.MakeSign("abc123") });
            Assert.Equal(TalviRixManageUserType.Administrator, http.TalviRixUser.PowerGroup);
            Assert.Equal(TalviRixUserAuthorizationStatus.YesAuthorizationStatus, http.TalviRixUser.AuthorizationId);
            var (lobby, _, _, form) = Lobby(http);

            form.MeetTitle = "booked"; form.MeetPwd = "1357"; form.Title = "provider"; form.MeetOrigin = "organizer";
            form.StartTime = form.EndTime = DateTime.Today.AddDays(1);
            form.StartHour = 10; form.EndHour = 11;
            await form.CreateMeeting();

            Assert.Null(form.ErrorMessage);
            var booked = lobby.MyMeetings.Single();
            Assert.Equal("booked", booked.MeetTitle);
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(10), booked.StartTime);
            Assert.Equal(CustomStatus.MeetNotlive, booked.MeetStatus);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Accounts_without_a_running_authorization_cannot_book(bool expired)
        {
            var http = await SignedIn(server, NewPhone(), expired ? -1 : (int?)null);
            // What the lobby's gate reads: an ordinary user is no administrator, an expired one is Expired.
            var user = http.TalviRixUser;
            Assert.True(user.PowerGroup != TalviRixManageUserType.Administrator || user.AuthorizationId == TalviRixUserAuthorizationStatus.Expired);
            Assert.Equal(expired, user.PowerGroup == TalviRixManageUserType.Administrator);

            // Should the form be reached anyway, the server refuses and the form shows why.
            var form = new CreateMeetingViewModel(http) { MeetTitle = "t", MeetPwd = "1", Title = "p", MeetOrigin = "o", StartTime = DateTime.Today.AddDays(1), EndTime = DateTime.Today.AddDays(1) };
            await form.CreateMeeting();
            Assert.False(string.IsNullOrEmpty(form.ErrorMessage));
            Assert.Empty(await http.MyMettingsAsync());
        }

        [Theory]
        [InlineData("", "1", "p", "o", 1, 10, 11, "标题不可为空")]
        [InlineData("t", "", "p", "o", 1, 10, 11, "会议密码不能为空")]
        [InlineData("t", "1", "", "o", 1, 10, 11, "会议独家提供商不可为空")]
        [InlineData("t", "1", "p", "", 1, 10, 11, "组织方不可为空")]
        [InlineData("t", "1", "p", "o", -1, 10, 11, "开始时间不可早于当前时间")]
        [InlineData("t", "1", "p", "o", 1, 11, 10, "结束时间不可早于开始时间")]
        public async Task Create_form_names_the_first_wrong_field(string title, string pwd, string provider, string origin, int day, int startHour, int endHour, string message)
        {
            var form = new CreateMeetingViewModel(ClientOf(server))
            {
                MeetTitle = title, MeetPwd = pwd, Title = provider, MeetOrigin = origin,
                StartTime = DateTime.Today.AddDays(day), EndTime = DateTime.Today.AddDays(day), StartHour = startHour, EndHour = endHour,
            };
            await form.CreateMeeting();
            Assert.Equal(message, form.ErrorMessage);
        }

        [Fact]
        public async Task Forms_name_an_unreachable_server()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closed = ClientOf(server, $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
            listener.Stop();
            var create = new CreateMeetingViewModel(closed) { MeetTitle = "t", MeetPwd = "1", Title = "p", MeetOrigin = "o", StartTime = DateTime.Today.AddDays(1), EndTime = DateTime.Today.AddDays(1) };
            await create.CreateMeeting();
            Assert.Equal("无法连接远程服务器，请检查连接或稍后再试。", create.ErrorMessage);

            var http = await SignedIn(server, NewPhone());
            http.ApiAddress = closed.ApiAddress;
            var join = new JoinMeetingViewModel(http, new Windows()) { MeetRoomNo = "1", MeetPwd = "1" };
            await join.JoinMeeting();
            Assert.Equal(create.ErrorMessage, join.ErrorMessage);
        }

        [Fact]
        public async Task Signed_in_user_joins_by_number_and_the_role_picks_the_room()
        {
            var owner = await SignedIn(server, NewPhone(), 30);
            var meeting = await NewMeeting(owner, "by number");
            var directorPhone = NewPhone();
            var director = await SignedIn(server, directorPhone);
            await owner.SelectUserRegisterAsync(new SelectUserPhoneInfo { UserName = directorPhone, MeetId = meeting.MeetId, meetRole = (int)CustomMembers.Director });

            var asked = new List<Type>();
            var ioc = IoC.GetInstance;
            IoC.GetInstance = (type, key) => { asked.Add(type); return null; };
            try
            {
                foreach (var http in new[] { director, owner })
                {
                    var (lobby, windows, join, _) = Lobby(http);
                    lobby.JoinMeeting();
                    Assert.Same(join, windows.Shown.Single());

                    join.MeetRoomNo = meeting.MeetRoomNo.ToString();
                    join.MeetPwd = "1";
                    await join.JoinMeeting();
                    Assert.False(string.IsNullOrEmpty(join.ErrorMessage));
                    Assert.Single(windows.Shown);

                    join.MeetPwd = meeting.MeetPwd;
                    await join.JoinMeeting();
                    Assert.Equal(2, windows.Shown.Count);
                    Assert.Equal(meeting.MeetId, http.Meeting.MeetId);
                }
                Assert.Equal(new[] { typeof(DirectorCenterViewModel), typeof(LiveBroadcastViewModel) }, asked);
            }
            finally
            {
                IoC.GetInstance = ioc;
            }
        }

        [Theory]
        [InlineData("", "1", "会议房间号不能为空")]
        [InlineData("12a", "1", "会议房间号应为数字类型")]
        [InlineData("123", "", "会议密码不能为空")]
        [InlineData("123", "1x", "会议密码应为数字类型")]
        public async Task Join_form_names_the_first_wrong_field(string roomNo, string pwd, string message)
        {
            var join = new JoinMeetingViewModel(ClientOf(server), new Windows()) { MeetRoomNo = roomNo, MeetPwd = pwd };
            await join.JoinMeeting();
            Assert.Equal(message, join.ErrorMessage);
        }

        [Fact]
        public async Task A_listed_meeting_is_entered_in_the_owners_role_until_its_creator_expires()
        {
            var phone = NewPhone();
            var http = await SignedIn(server, phone, 30);
            var meeting = await NewMeeting(http, "listed");
            var listed = (await http.MyMettingsAsync()).Single();
            Assert.NotEqual(TalviRixUserAuthorizationStatus.Expired, listed.AuthorizationId);

            // What IntoMeeting calls before it opens the room; the host gets LiveBroadcastViewModel.
            await http.MeetSelectSecretaryAsync(listed.MeetId);
            var member = await Join(http, listed);
            Assert.Equal(CustomMembers.Compere, member.GetMemberRole());
            Assert.Same(listed, http.Meeting);

            // Once the creator's authorization runs out, the list says Expired and IntoMeeting stops there.
            server.Post("test/authorize", new { userPhone = phone, days = -1 });
            Assert.Equal(TalviRixUserAuthorizationStatus.Expired, (await http.MyMettingsAsync()).Single().AuthorizationId);
        }

        [Fact]
        public async Task Owner_adds_toggles_and_removes_an_assistant_and_ends_the_meeting()
        {
            var owner = await SignedIn(server, NewPhone(), 30);
            var meeting = await NewMeeting(owner, "settings");
            var assistantPhone = NewPhone();
            await SignedIn(server, assistantPhone);
            var settings = new AddMeetingMembersSetingViewModel(owner, new Windows()) { talviRix_Meeting = meeting };

            // Submit's part below the WPF controls: the phone check, then the add.
            Assert.True(settings.ValidatePhone(assistantPhone, "6").Succes);
            var added = await owner.SelectUserRegisterAsync(new SelectUserPhoneInfo { UserName = assistantPhone, MeetId = meeting.MeetId, meetRole = 6, MeetTitle = meeting.MeetTitle, StartTime = meeting.StartTime });
            Assert.Equal("0", added.StatusCode);

            ((IScreen)settings).Activate();
            await Until(() => settings.MyMeetings.Count == 1);
            var assistant = settings.MyMeetings.Single();
            Assert.Equal(6, assistant.meetRole);

            assistant.IsCombinationStreamEnabled = true;
            await settings.OffOnCombinationStream(assistant);
            Assert.True((await owner.MeetingAuthorizationAsync(new SelectUserPhoneInfo { MeetId = meeting.MeetId })).Single().IsCombinationStreamEnabled);

            await settings.DeleteMeetingAssistant(assistant);
            Assert.Empty(settings.MyMeetings);
            Assert.Null(settings.ErrorMessage);

            // EndMeeting after its confirm: the meeting moves to the history.
            await owner.UpdateMeeting(meeting.MeetId, meeting.IMGroupId, CustomMeeting.Conclude);
            Assert.Empty(await owner.MyMettingsAsync());
            Assert.Equal(meeting.MeetId, (await owner.MeetingHistoryAsync()).Single().MeetId);
        }

        [Theory]
        [InlineData(null, "13812345678", "请指定用户角色")]
        [InlineData("6", "", "手机号不能为空")]
        [InlineData("6", "12812345678", "请输入正确手机号")]
        public void Assistant_phone_check_names_what_is_wrong(string role, string phone, string message)
        {
            var (ok, text) = new AddMeetingMembersSetingViewModel(null, null).ValidatePhone(phone, role);
            Assert.False(ok);
            Assert.Equal(message, text);
        }
    }
}
