using System.ComponentModel;

namespace TalviRix.Framework.Helpers
{
    /// <summary>
    /// Numeric values are fixed; Director is 4 and Compere is 5, which differ from the role IDs 5
    /// and 6 in ApplicationData, so the two must not be mixed.
    /// </summary>
    public enum CustomIMType
    {
        /// <summary>
        /// 秘书
        /// </summary>
        [Description("秘书")]
        Secretary = 0,

        /// <summary>
        /// 系统
        /// </summary>
        [Description("系统")]
        System = 1,

        /// <summary>
        /// 观众
        /// </summary>
        [Description("观众")]
        Crowd = 2,

        /// <summary>
        /// 嘉宾
        /// </summary>
        [Description("嘉宾")]
        Guests = 3,

        /// <summary>
        /// 导播
        /// </summary>
        [Description("导播")]
        Director = 4,

        /// <summary>
        /// 助教
        /// </summary>
        [Description("助教")]
        Compere = 5
    }
}
