namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to sending an IM group system message.
    /// </summary>
    public class IM_GroupSystem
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
        /// 保留字段
        /// </summary>
        public string ErrorInfo { get; set; }
    }
}
