using TalviRix.Tests.Server;
using TImSdk;
using Xunit;

namespace TalviRix.Tests.Im
{
    /// <summary>
    /// TImSdkService's own rules, on the native IM SDK stand-in libImSDK.so. Chat between members
    /// is run by the J19/J20 room tests, the kicked-offline callback by J07.
    /// </summary>
    [Collection(ClientCollection.Name)]
    public class TImSdkServiceTests
    {
        private readonly ServerFixture server;

        public TImSdkServiceTests(ServerFixture server) => this.server = server;

        [Fact]
        public void Init_is_refused_without_sdkAppID_or_userSign_and_then_logs_in()
        {
            server.PointClientAtMe();
            var tim = TImSdkService.GetInstance;
            var info = tim.ConfigSetting.sdkInfo;
            info.sdkAppID = 1400000001;
            info.userSign = "";
            Assert.Equal(-1, tim.InitTImSdk().Code);
            info.userSign = "sign";
            info.sdkAppID = 0;
            Assert.Equal(-1, tim.InitTImSdk().Code);
            info.sdkAppID = 1400000001;
            Assert.Equal(0, tim.InitTImSdk().Code);
            Assert.Equal(0, tim.Login("im-user", "im-user").Code);
        }
    }
}
