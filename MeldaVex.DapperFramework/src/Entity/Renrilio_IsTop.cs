using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 成员是否置顶
    /// </summary>
    [DataContract]
    public class Renrilio_IsTop
    {
        /// <summary>
        /// 会议ID
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 会议成员 旧
        /// </summary>
        [DataMember]
        public string MembersUserId_Old { get; set; }
        /// <summary>
        /// 会议成员 新
        /// </summary>
        [DataMember]
        public string MembersUserId_New { get; set; }

        /// <summary>
        /// 会议成员 下一个
        /// </summary>
        [DataMember]
        public string MembersUserId_NewNext { get; set; }

        /// <summary>
        /// 会议成员 前一个
        /// </summary>
        [DataMember]
        public string MembersUserId_NewBefore { get; set; }
    }

}
