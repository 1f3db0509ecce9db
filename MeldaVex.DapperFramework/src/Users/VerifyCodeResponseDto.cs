namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 短信发送结果
    /// </summary>
    public class VerifyCodeResponseDto
    {
        /// <summary>
        /// 结果代码，"0" 为成功
        /// </summary>
        public string code { get; set; }

        public string msgId { get; set; }

        public string errorMsg { get; set; }

        /// <summary>
        /// 回执时间
        /// </summary>
        public string time { get; set; }
    }
}
