using System;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Authorization fields of a user alone; every value but UserGuId is nullable so an update can
    /// leave a field unset.
    /// </summary>
    public class TalviRix_User_Author
    {

        /// <summary>
        /// 获取或设置用户GUID主键
        /// </summary>
        public string UserGuId { get; set; }

        /// <summary>
        /// 获取或设置 授权时间
        /// </summary>
        public DateTime? AuthorizationTime { get; set; }

        /// <summary>
        /// 获取或设置 解除授权时间
        /// </summary>
        public DateTime? CancelAuthorizationTime { get; set; }

        /// <summary>
        /// 获取或设置 使用时长限制
        /// </summary>
        public int? UserLimitId { get; set; }

        /// <summary>
        /// 获取或设置 授权时间
        /// </summary>
        public int? AuthorizationTimeId { get; set; }
    }
}
