using MeldaVex.DapperFramework.Entity;

namespace MeldaVex.DapperFramework.UserAccount
{


    /// <summary>
    /// 登录实体模型类
    /// </summary>
    public class UserLoginInfo
    {
        /// <summary>
        /// 登录用户名/手机号
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 登录密码/密文
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 管理员类型（超级管理员/普通管理员）
        /// </summary>
        public TalviRixManageUserType PowerGroup { get; set; }
    }
}
