using Newtonsoft.Json;
using System.Collections.Generic;

namespace TImSdk
{
    /// <summary>
    /// 消息（SDK 的 JSON 键名）
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Each element is read as the subclass its elem_type names (TextElem, ImageElem, ...).
        /// </summary>
        [JsonProperty("message_elem_array", ItemConverterType = typeof(ElemConverter))]
        public List<Elem> Message_Elem_Array { get; set; }

        [JsonProperty("message_seq")]
        public ulong Message_Seq { get; set; }

        [JsonProperty("message_sender")]
        public string Message_Sender { get; set; }

        [JsonProperty("message_sender_profile")]
        public UserProfile Message_Sender_Profile { get; set; }
    }

    /// <summary>
    /// 用户资料
    /// </summary>
    public class UserProfile
    {
        [JsonProperty("user_profile_nick_name")]
        public string User_Profile_Nick_Name { get; set; }
    }

    /// <summary>
    /// 会话信息
    /// </summary>
    public class ConvInfo
    {
    }

    /// <summary>
    /// 获取历史消息的参数; empty, the SDK then returns the whole conversation.
    /// </summary>
    public class MsgGetMsgListParam
    {
    }

    /// <summary>
    /// 下载消息元素的参数
    /// </summary>
    public class DownloadElemParam
    {
        [JsonProperty("msg_download_elem_param_type")]
        public TIMDownloadType Msg_Download_Elem_Param_Type { get; set; }
    }

    /// <summary>
    /// 下载进度
    /// </summary>
    public class MsgDownloadElemResult
    {
        [JsonProperty("msg_download_elem_result_current_size")]
        public long Msg_Download_Elem_Result_Current_Size { get; set; }

        [JsonProperty("msg_download_elem_result_total_size")]
        public long Msg_Download_Elem_Result_Total_Size { get; set; }
    }

    /// <summary>
    /// 个人资料加好友权限
    /// </summary>
    public enum TIMProfileAddPermission
    {
        kTIMProfileAddPermission_Unknown = 0,
        kTIMProfileAddPermission_AllowAny = 1,
        kTIMProfileAddPermission_NeedConfirm = 2,
        kTIMProfileAddPermission_DenyAny = 3
    }
}
