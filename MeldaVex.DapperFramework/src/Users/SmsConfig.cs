namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 短信服务器配置
    /// </summary>
    public class SmsConfig
    {
        /// <summary>
        /// 短信服务器api路径(发送短信)
        /// </summary>
        public string ApiSendUrl { get; set; }

        /// <summary>
        /// 短信服务器api路径(自定义短信)
        /// </summary>
        public string ApiVariableUrl { get; set; }

        /// <summary>
        /// 短信服务器账户名
        /// </summary>
        public string SmsUn { get; set; }

        /// <summary>
        /// 短信服务器账户密码
        /// </summary>
        public string SmsPwd { get; set; }

        /// <summary>
        /// 临时Token，有效时间（单位：分钟）
        /// </summary>
        public int ValidTime { get; set; }
        /// <summary>
        /// 验证码模板Id
        /// </summary>
        public string VerifyCode { get; set; }
        /// <summary>
        /// 设备通知模板
        /// </summary>
        public string DeviceNotice { get; set; }
    }
}
