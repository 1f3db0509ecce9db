namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 登陆类型枚举
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// 密码登陆
        /// </summary>
        Pwd = 0,
        /// <summary>
        /// 验证码登陆
        /// </summary>
        SmsCode = 1
    }

    /// <summary>
    /// 管理员类型
    /// </summary>
    public enum TalviRixUserType
    {
        /// <summary>
        /// 导管/ICU
        /// </summary>
        Catheter = 0,
        /// <summary>
        /// 专家
        /// </summary>
        Expert = 1,
        /// <summary>
        /// 管理
        /// </summary>
        Manage = 2,
    }

    /// <summary>
    /// 管理员类型
    /// </summary>
    public enum TalviRixManageUserType
    {
        /// <summary>
        /// 大管理员
        /// </summary>
        LargeManagement = 0,
        /// <summary>
        /// 小管理员
        /// </summary>
        LittleManagement = 1,
        /// <summary>
        /// 普通用户
        /// </summary>
        GeneralUser = 2,
        /// <summary>Name the client gives LargeManagement.</summary>
        Administrator = LargeManagement,
    }

    /// <summary>
    /// 用户授权状态
    /// </summary>
    public enum TalviRixUserAuthorizationStatus
    {
        /// <summary>
        /// 是(已授权)
        /// </summary>
        YesAuthorizationStatus = 0,

        /// <summary>
        /// 否(未授权)
        /// </summary>
        NoAuthorizationStatus = 1,
        /// <summary>Name the client gives NoAuthorizationStatus (authorization run out).</summary>
        Expired = NoAuthorizationStatus
    }
}
