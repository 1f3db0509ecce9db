namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to an IM account check; one ResultItem per account asked about.
    /// </summary>
    public class IM_AccountCheck
    {
        /// <summary>
        /// 获取或设置 操作结果
        /// </summary>
        public string ActionStatus { get; set; }

        /// <summary>
        /// 获取或设置 错误码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 获取或设置 状态描述信息
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// 获取或设置 单个账号结果
        /// </summary>
        public ResultItem[] ResultItem { get; set; }
    }

    /// <summary>
    /// Result for one checked account.
    /// </summary>
    public class ResultItem
    {
        /// <summary>
        /// 获取或设置 帐号类型
        /// </summary>
        public string AccountStatus { get; set; }

        /// <summary>
        /// Result code for this account.
        /// </summary>
        public int ResultCode { get; set; }

        /// <summary>
        /// Result text that goes with ResultCode.
        /// </summary>
        public string ResultInfo { get; set; }

        /// <summary>
        /// Account this result is for.
        /// </summary>
        public string UserID { get; set; }
    }
}
