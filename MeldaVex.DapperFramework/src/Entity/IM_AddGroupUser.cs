using System.Collections.Generic;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 返回信息实体
    /// </summary>
    public class IM_AddGroupUser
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
        /// One entry per member added, with its own Result.
        /// </summary>
        public List<MemberList> MemberList { get; set; }
    }

    /// <summary>
    /// Outcome for one account in an add-member request.
    /// </summary>
    public class MemberList
    {
        /// <summary>
        /// 获取或设置 质量成员的 UserID。
        /// </summary>
        public string Member_Account { get; set; }

        /// <summary>
        /// 获取或设置  Member_Account 字段对应用户的处理结果。
        /// </summary>
        public int Result { get; set; }
    }
}
