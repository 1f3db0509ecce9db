/*
 * Holds the parameter and result shapes for the friendship calls. Only the pendency-list request
 * has members here, named after the SDK's JSON keys. Its type chooses incoming requests, outgoing
 * requests or both.
 */
using Newtonsoft.Json;

namespace TImSdk
{
    /// <summary>
    /// 好友资料
    /// </summary>
    public class FriendProfile
    {
    }

    /// <summary>
    /// 修改好友资料的内容
    /// </summary>
    public class FriendProfileItem
    {
    }

    /// <summary>
    /// 加好友的参数
    /// </summary>
    public class FriendshipAddFriendParam
    {
    }

    /// <summary>
    /// 处理好友请求的参数
    /// </summary>
    public class FriendRespone
    {
    }

    /// <summary>
    /// 删除好友的参数
    /// </summary>
    public class FriendshipDeleteFriendParam
    {
    }

    /// <summary>
    /// 未决（好友请求）分页
    /// </summary>
    public class PendencyPage
    {
    }

    /// <summary>
    /// 获取未决列表的参数
    /// </summary>
    public class FriendshipGetPendencyListParam
    {
        /// <summary>
        /// The arguments come start sequence first, then type, which is the reverse of the property
        /// order below; seq goes to the start_seq key.
        /// </summary>
        public FriendshipGetPendencyListParam(int seq, TIMFriendPendencyType type)
        {
            Friendship_Get_Pendency_List_Param_Start_Seq = seq;
            Friendship_Get_Pendency_List_Param_Type = type;
        }

        [JsonProperty("friendship_get_pendency_list_param_type")]
        public TIMFriendPendencyType Friendship_Get_Pendency_List_Param_Type { get; set; }

        [JsonProperty("friendship_get_pendency_list_param_start_seq")]
        public int Friendship_Get_Pendency_List_Param_Start_Seq { get; set; }
    }

    /// <summary>
    /// 未决类型
    /// </summary>
    public enum TIMFriendPendencyType
    {
        FriendPendencyTypeComeIn = 0,
        FriendPendencyTypeSendOut = 1,
        FriendPendencyTypeBoth = 2
    }
}
