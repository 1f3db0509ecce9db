/*
 * An internal enum of group-member outcomes numbered 0 to 3, each with a Chinese Description
 * label.
 */
using System.ComponentModel;

namespace TImSdk
{
    /// <summary>
    /// 群成员操作结果
    /// </summary>
    internal enum HandleGroupMemberResult
    {
        /// <summary>
        /// Zero is the failure value, so an unassigned field reads as failure.
        /// </summary>
        [Description("失败")]
        kTIMGroupMember_HandledErr = 0,
        [Description("成功")]
        kTIMGroupMember_HandledSuc = 1,
        [Description("已是群成员")]
        kTIMGroupMember_Included = 2,
        [Description("已发送邀请")]
        kTIMGroupMember_Invited = 3
    }
}
