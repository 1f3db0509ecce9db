using MeldaVex.DapperFramework.Entity;
using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// ELab登录接口
    /// </summary>
    public class TalviRixLoginDto
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string userPhone { get; set; }


        /// <summary>
        /// 密码
        /// </summary>
        [Required(ErrorMessage = "密码不能为空")]
        public string pwd { get; set; }


        /// <summary>
        /// 登录方式 （短信，密码）
        /// </summary> 
        public LoginType loginType { get;  set; }
        /// <summary>
        /// 用户类型 （TalviRixUserType）
        /// </summary>
        public TalviRixUserType obvodexUser { get; set; }

        /// <summary>
        /// 用户类型: the client's name for obvodexUser
        /// </summary>
        public TalviRixUserType elabUser { get => obvodexUser; set => obvodexUser = value; }
    }
}
