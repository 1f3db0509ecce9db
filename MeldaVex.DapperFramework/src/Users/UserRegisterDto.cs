using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 用户注册数据模型
    /// </summary>
    public class UserRegisterDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        [Phone(ErrorMessage = "手机号有误")]
        public string userPhone { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [Required(ErrorMessage = "密码不能为空")]
        public string pwd { get; set; }

        /// <summary>
        /// 短信验证码
        /// </summary>
        [Required(ErrorMessage = "验证码不能为空")]
        public string smsCode { get; set; }


        /// <summary>
        /// 注册类型
        /// </summary>
        public int userType { get; set; }
    }
}
