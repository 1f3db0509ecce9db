using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// ELab设置密码
    /// </summary>
    public class TalviRixUserPwd
    {
        /// <summary>
        /// 用户账户
        /// </summary>
        [Phone(ErrorMessage = "用户名不能为空")]
        public string userPhone { get; set; }

        /// <summary>
        /// 登录密码
        /// </summary>
        [Required(ErrorMessage = "密码不能为空")]
        public string pwd { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        [Required(ErrorMessage = "验证码不能为空")]
        public string smsCode { get; set; }
    }
}
