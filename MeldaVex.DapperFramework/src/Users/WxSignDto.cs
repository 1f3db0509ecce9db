using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 微信登录数据模型
    /// </summary>
    public class WxSignDto
    {
        /// <summary>
        /// 微信OpenId
        /// </summary>
        [Required(ErrorMessage = "OpenId参数有误")]
        public string OpenId { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [Required(ErrorMessage = "昵称不能为空")]
        public string NickName { get; set; }

        /// <summary>
        /// 图像路径
        /// </summary>
        [Required(ErrorMessage = "头像不能为空")]
        public string HeadImgUrl { get; set; }
    }
}
