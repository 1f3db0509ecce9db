using MeldaVex.DapperFramework.Users;
using Xunit;

namespace TalviRix.Tests.Framework
{
    public class SmsRecordTests
    {
        [Fact]
        public void UpdateResult_counts_only_code_0_as_sent()
        {
            var record = new SmsRecord();
            record.UpdateResult(new VerifyCodeResponseDto { code = "0", msgId = "m1", time = "t" });
            Assert.True(record.SendResult);
            record.UpdateResult(new VerifyCodeResponseDto { code = "00", errorMsg = "bad" });
            Assert.False(record.SendResult);
            Assert.Equal("bad", record.ErrorMsg);
        }
    }
}
