using MeldaVex.DapperFramework.Helper;
using Xunit;

namespace TalviRix.Tests.Framework
{
    public class BaseResponseTests
    {
        [Fact]
        public void Status_message_is_the_ErrorCode_description_of_the_code()
        {
            var ok = new BaseResponse(true);
            Assert.Equal(("0", "操作成功"), (ok.StatusCode, ok.StatusMessage));
            var failed = new BaseResponse(false);
            Assert.Equal(("1", "操作失败"), (failed.StatusCode, failed.StatusMessage));
            Assert.Equal("验证码不正确", new BaseResponse(ErrorCode.SMS_CODE_ERROR).StatusMessage);
            // A code ErrorCode does not hold comes back as its own message.
            Assert.Equal("X99", new BaseResponse("X99").StatusMessage);
        }
    }
}
