namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 返回信息实体
    /// </summary>
    public class IM_GroupBanned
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
