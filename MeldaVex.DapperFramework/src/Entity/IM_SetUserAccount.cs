namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to updating an IM user account; ErrorDisplay carries extra text beside ErrorCode.
    /// </summary>
    public class IM_SetUserAccount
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
        /// 获取或设置 错误信息
        /// </summary>
        public string ErrorDisplay { get; set; }
    }
}
