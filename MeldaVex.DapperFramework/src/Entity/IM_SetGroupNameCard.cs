namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to setting a member's name card in an IM group.
    /// </summary>
    public class IM_SetGroupNameCard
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
    }
}
