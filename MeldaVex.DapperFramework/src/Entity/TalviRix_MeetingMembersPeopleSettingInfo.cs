using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// A member's role and name as used when configuring meeting participants.
    /// </summary>
    [DataContract]
    public class TalviRix_MeetingMembersPeopleSettingInfo
    {
        /// <summary>
        /// 会议参会人 Id
        /// </summary>
        [DataMember]
        public string UserGuId { get; set; }

        /// <summary>
        /// 会议成员类型标识
        /// </summary>
        [DataMember]
        public int meetRole { get; set; }

        /// <summary>
        /// 会议成员 的姓名
        /// </summary>
        [DataMember]
        public string UserName { get; set; }
    }
}
