using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// One chat message; MessageId is auto-increment, so it is assigned by storage, not by the
    /// caller.
    /// </summary>
    [DataContract]
    public class TalviRix_User_Message
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        [DataMember] 
        public int MessageId { get; set; }
        /// <summary>
        /// 用户GUID主键
        /// </summary>
        [DataMember]
        public string UserGuId { get; set; }
        /// <summary>
        /// 会议号
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }
        /// <summary>
        /// 会议室号
        /// </summary>
        [DataMember]
        public int MeetRoomNo { get; set; }
        /// <summary>
        /// 聊天时间
        /// </summary>
        [DataMember]
        public DateTime MessageTime { get; set; }
        /// <summary>
        /// 聊天内容
        /// </summary>
        [DataMember]
        public string MessageContent { get; set; }
    }
}
