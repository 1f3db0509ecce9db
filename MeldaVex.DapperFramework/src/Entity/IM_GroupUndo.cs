using System.Collections.Generic;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to an IM group message recall; RecallRetList holds one result per requested message
    /// seq.
    /// </summary>
    public class IM_GroupUndo
    {
        /// <summary>
        /// 获取或设置 操作结果
        /// </summary>
        public string ActionStatus { get; set; }

        /// <summary>
        /// 保留字段
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 获取或设置 错误码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 获取或设置 消息撤回列表
        /// </summary>
        public List<RecallRetList> RecallRetList { get; set; }
    }


    /// <summary>
    /// Recall result for one message, matched to the request by MsgSeq.
    /// </summary>
    public  class RecallRetList
    {
        /// <summary>
        /// 获取或设置 指定消息的 seq 号
        /// </summary>
        public int MsgSeq { get; set; }

        /// <summary>
        /// 获取或设置 撤回结果
        /// </summary>
        public int RetCode { get; set; }
    }
}
