using System;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// User row without DataContract, so every public property is serialized. String fields
    /// defaulting to "" are never null on a new instance; Score, AccountBalance and the two times
    /// stay null until set.
    /// </summary>
    public class TalviRix_User
    {
        /// <summary>
        /// 获取或设置用户GUID主键
        /// </summary>
        public string UserGuId { get; set; }

        /// <summary>
        /// 获取或设置用户ID(身份认证号)
        /// </summary>
        public int IdentId { get; set; }

        /// <summary>
        /// 获取或设置 用户手机
        /// </summary>
        public string UserPhone { set; get; } = "";

        /// <summary>
        /// 获取或设置 头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 获取或设置 积分
        /// </summary>
        public int? Score { get; set; }

        /// <summary>
        /// 获取或设置 账户余额
        /// </summary>
        public int? AccountBalance { get; set; }

        /// <summary>
        /// 获取或设置 遨游云会议昵称
        /// </summary>
        public string NickName { set; get; } = "";

        /// <summary>
        /// 获取或设置 IM群组登录唯一标识
        /// </summary>
        public string GroupId { set; get; } = "";

        /// <summary>
        /// 获取或设置 证件用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 获取或设置 用户类型
        /// </summary>
        public TalviRixUserType UserType { get; set; }

        /// <summary>
        /// 获取或设置 管理员类型
        /// </summary>
        public TalviRixManageUserType PowerGroup { get; set; }

        /// <summary>
        /// 获取或设置 用户权限
        /// </summary>
        public string UserRank { set; get; } = "";

        /// <summary>
        /// 获取或设置 授权时间
        /// </summary>
        public DateTime? AuthorizationTime { get; set; }

        /// <summary>
        /// 获取或设置 解除授权时间
        /// </summary>
        public DateTime? CancelAuthorizationTime { get; set; }

        /// <summary>
        /// 获取或设置 使用时长限制
        /// </summary>
        public int UserLimitId { get; set; }

        /// <summary>
        /// 获取或设置 授权时间
        /// </summary>
        public int AuthorizationTimeId { get; set; }

        /// <summary>
        /// 获取或设置 授权状态
        /// </summary>
        public TalviRixUserAuthorizationStatus AuthorizationId { get; set; }

        /// <summary>
        /// 获取或设置 所属医院
        /// </summary>
        public string Hospital { set; get; } = "";

        /// <summary>
        /// 获取或设置 用户Token
        /// </summary>
        public string Token { set; get; }
    }
}
