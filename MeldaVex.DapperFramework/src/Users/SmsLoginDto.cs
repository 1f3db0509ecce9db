using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 发送短信验证码登录
    /// </summary>
    public class SmsLoginDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        [Phone(ErrorMessage = "用户名不能为空")]
        public string userPhone { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        [Required(ErrorMessage = "验证码不能为空")]
        public string smsCode { get; set; }

        /// <summary>
        /// 用户类型 （TalviRixUserType）
        /// </summary>
        public int obvodexUser { get; set; }

        /// <summary>
        /// 用户类型: the client's name for obvodexUser
        /// </summary>
        public int elabUser { get => obvodexUser; set => obvodexUser = value; }
    }
}
