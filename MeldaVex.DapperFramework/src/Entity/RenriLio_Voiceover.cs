using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Commentary file for one meeting, tied to a guest and a commentator side.
    /// </summary>
    [DataContract]
    public class RenriLio_Voiceover
    {
        /// <summary>
        /// 获取或设置 会议Id
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// Left or right commentator position; an unset value is 0, which is LeftVoiceover.
        /// </summary>
        [DataMember]
        public CustomMeetingMembersInfo customMeetingMembers { get; set; }


        /// <summary>
        /// 获取或设置 解说文件名称
        /// </summary>
        [DataMember]
        public string Voiceover { get; set; }

        /// <summary>
        /// 获取或设置 嘉宾主键
        /// </summary>
        [DataMember]
        public string GuestGuid { get; set; }
    }
}
