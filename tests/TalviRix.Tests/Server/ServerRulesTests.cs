using Newtonsoft.Json.Linq;

using Xunit;

namespace TalviRix.Tests.Server
{
    /// <summary>
    /// The server stand-in's refusals, over plain HTTP, that no client job reaches: the client's
    /// jobs against it are tested through HttpAccessor (Jobs/HttpAccessorJobsTests.cs).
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
        public void Accounts_start_unauthorized_and_an_unauthorized_or_expired_one_creates_no_meeting()
        {
            var token = Register("13500000001");
            var user = SignIn("login", new { userPhone = "13500000001", pwd = "SIGN" })["data"];
            Assert.Equal(2, (int)user["PowerGroup"]);
            Assert.Equal(1, (int)user["AuthorizationId"]);
            Assert.Equal("U00011", (string)Create(token)["statusCode"]);

            server.Post("test/authorize", new { userPhone = "13500000001", days = -1 });
            Assert.Equal("U00024", (string)Create(token)["statusCode"]);
        }
    }
}
