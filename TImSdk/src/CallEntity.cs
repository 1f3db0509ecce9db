/*
 * Defines the kinds of call and the states of a call as enums, each member carrying a Chinese
 * Description label that GetEnumDescription can read.
 */
using System.ComponentModel;

namespace TImSdk
{
    /// <summary>
    /// 呼叫类型 语音、视频
    /// </summary>
    public enum CallType
    {
        [Description("语音")]
        AudioCall = 1,
        [Description("视频")]
        VideoCall = 2
    }


    /// <summary>
    /// 呼叫状态
    /// </summary>
    public enum CallStatus
    {
        /// <summary>
        /// Numbering starts at 1 here and in CallType, so a default zero value matches no named
        /// member.
        /// </summary>
        [Description("呼叫中...")]
        dialing = 1,
        [Description("取消...")]
        Cancel = 2,
        [Description("已经连接")]
        Connected = 3,
        [Description("未接通")]
        Refuse = 4,
        [Description("挂断")]
        HandUp = 5
    }

}
