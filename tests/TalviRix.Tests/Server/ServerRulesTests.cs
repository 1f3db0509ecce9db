using System.Linq;

using Newtonsoft.Json.Linq;

using Xunit;

namespace TalviRix.Tests.Server
{
    /// <summary>
    /// The server stand-in's own rules, over plain HTTP: the client's jobs against it are tested
    /// through HttpAccessor.
    /// </summary>
    public class ServerRulesTests : IClassFixture<ServerFixture>
    {
        private const string Login = "api/TalviRix/TalviRixLogin/";
        private const string Meeting = "api/TalviRix/TalviRixMeeting/";
        private readonly ServerFixture server;

        public ServerRulesTests(ServerFixture server) => this.server = server;

#pragma warning disable CS0612
        private JObject SignIn(string url, object body) => new TalviRix.Elder.HttpServer(new TalviRix.Elder.RSAHelper()).PostDicData<JObject>(server.BaseAddress + Login + url, body);
#pragma warning restore CS0612

        private string Register(string phone)
        {
            Assert.Equal("0", (string)server.Post(Login + "send", new { userPhone = phone, smsType = 0 })["statusCode"]);
            var code = (string)server.Get("test/sms/" + phone)["data"];
            Assert.Equal("0", (string)server.Post(Login + "register", new { userPhone = phone, pwd = "SIGN", userType = 1, smsCode = code })["statusCode"]);
            return (string)SignIn("login", new { userPhone = phone, pwd = "sign", loginType = 0, elabUser = 1 })["data"]["Token"];
        }

        private JObject Create(string token) => server.Post(Meeting + "NewMeeting", new
        {
            MeetTitle = "t", MeetOrigin = "o", Title = "p", MeetPwd = "2468", MeetStatus = 0,
            StartTime = "2030-01-01T10:00:00", EndTime = "2030-01-01T11:00:00",
        }, token);

        [Fact]
        public void Accounts_start_unauthorized_and_only_an_authorized_administrator_creates_meetings()
        {
            var token = Register("13500000001");
            var user = SignIn("login", new { userPhone = "13500000001", pwd = "SIGN" })["data"];
            Assert.Equal(2, (int)user["PowerGroup"]);
            Assert.Equal(1, (int)user["AuthorizationId"]);
            Assert.Equal("U00011", (string)Create(token)["statusCode"]);

            server.Post("test/authorize", new { userPhone = "13500000001", days = -1 });
            Assert.Equal("U00024", (string)Create(token)["statusCode"]);

            server.Post("test/authorize", new { userPhone = "13500000001", days = 30 });
            var meet = Create(token)["data"];
            Assert.NotEqual(0, (int)meet["MeetRoomNo"]);
            Assert.Equal(0, (int)meet["AuthorizationId"]);
            Assert.Equal((string)meet["MeetId"], (string)server.Get(Meeting + "metting", token)["data"].Single()["MeetId"]);
        }

        [Fact]
        public void Login_and_casual_join_refuse_wrong_credentials()
        {
            Register("13500000002");
            Assert.Equal("U00002", (string)SignIn("login", new { userPhone = "13500000002", pwd = "other" })["statusCode"]);
            Assert.Equal("U00001", (string)SignIn("login", new { userPhone = "13599999999", pwd = "SIGN" })["statusCode"]);
            Assert.Equal("S00001", (string)SignIn("smslogin", new { userPhone = "13500000002", smsCode = "x", elabUser = 1 })["statusCode"]);
            Assert.Equal("M00001", (string)server.Post(Login + "casuallogin", new { CasualUserName = "13500000009", CasualMeetRoomNo = 1, CasualMeetPwd = 1, CasualLocalIs = 1 })["statusCode"]);
        }

        [Fact]
        public void Members_join_at_the_end_of_the_speaking_order_and_move_to_the_top()
        {
            var owner = Register("13500000003");
            server.Post("test/authorize", new { userPhone = "13500000003" });
            var meet = Create(owner)["data"];
            var meetId = (string)meet["MeetId"];
            var host = server.Post(Meeting + "MeetingMembersInfo/" + meetId, "", owner)["data"];
            Assert.Equal(6, (int)host["meetRole"]);
            var guests = new[] { "13500000004", "13500000005" }.Select(phone =>
            {
                var join = server.Post(Login + "casuallogin", new { CasualUserName = phone, CasualNickName = "n" + phone, CasualMeetRoomNo = (int)meet["MeetRoomNo"], CasualMeetPwd = 2468, CasualLocalIs = 1 })["data"];
                var member = server.Post(Meeting + "MeetingMembersInfo/" + meetId, "", (string)join["Token"])["data"];
                Assert.Equal((string)join["CasualUserGuId"], (string)member["MeetMembersId"]);
                return (string)member["MeetMembersId"];
            }).ToArray();
            string[] Order() => server.Get(Meeting + "MeetSelectSecretary/" + meetId)["data"].Select(m => (string)m["MeetMembersId"]).ToArray();
            var hostId = (string)host["MeetMembersId"];
            Assert.Equal(new[] { hostId, guests[0], guests[1] }, Order());

            server.Post(Meeting + "GuestsIstop", new { MeetId = meetId, MembersUserId_Old = hostId, MembersUserId_NewBefore = hostId, MembersUserId_New = guests[0], MembersUserId_NewNext = guests[1] }, owner);
            Assert.Equal(new[] { guests[0], hostId, guests[1] }, Order());
        }
    }
}
