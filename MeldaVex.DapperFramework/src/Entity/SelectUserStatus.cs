using System.Collections.Generic;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Reply to an IM online-status query; accounts that failed appear in ErrorList rather than
    /// QueryResult.
    /// </summary>
    public    class SelectUserStatus
    {
        /// <summary>
        /// 获取或设置 操作结果
        /// </summary>
        public string ActionStatus { get; set; }

        /// <summary>
        /// Error text for the whole request.
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// Error code for the whole request.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 获取或设置 返回状态
        /// </summary>
        public List<QueryResultItem> QueryResult { get; set; }

        /// <summary>
        /// 获取或设置 错误列表
        /// </summary>
        public List<ErrorListItem> ErrorList { get; set; }
    }

    /// <summary>
    /// 返回状态
    /// </summary>
    public class QueryResultItem
    {
        /// <summary>
        /// Account whose status is reported.
        /// </summary>
        public string To_Account { get; set; }

        /// <summary>
        /// 获取或设置 总体状态（Login 已登录，Logout未登录）
        /// </summary>
        public string Status { get; set; }
    }

    /// <summary>
    /// Account that could not be queried, with its code.
    /// </summary>
    public class ErrorListItem
    {
        /// <summary>
        /// Account the error refers to.
        /// </summary>
        public string To_Account { get; set; }

        /// <summary>
        /// Error code for that account.
        /// </summary>
        public int ErrorCode { get; set; }
    }
}
