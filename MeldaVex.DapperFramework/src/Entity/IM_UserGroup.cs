namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply listing the IM groups a user belongs to; TotalCount is the total, which GroupIdList
    /// length may not match.
    /// </summary>
    public class IM_UserGroup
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
        /// 获取或设置 群组列表
        /// </summary>
        public Groupidlist[] GroupIdList { get; set; }

        /// <summary>
        /// 获取或设置 群组总数
        /// </summary>
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// One group id in that list.
    /// </summary>
    public class Groupidlist
    {
        /// <summary>
        /// 获取或设置 群组唯一标识
        /// </summary>
        public string GroupId { get; set; }
    }
}
