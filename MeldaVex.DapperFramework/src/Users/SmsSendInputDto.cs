using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 短信发送数据模型
    /// </summary>
    public class SmsSendInputDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        [Required(ErrorMessage = "手机号不能为空")]
        public string userPhone { get; set; }

        /// <summary>
        /// 短信类型 （0验证码 1短信通知 2语音验证码）
        /// </summary>
        public int smsType { get; set; }
    }
}
