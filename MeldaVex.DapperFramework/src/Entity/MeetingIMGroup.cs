/*
 * Data contract tying a meeting's MeetId to its IM group id, plus a meeting start or stop value.
 */
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class MeetingIMGroup
    {
        /// <summary>
        /// 获取或设置 会议Id
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 获取或设置 IM群Id
        /// </summary>
        [DataMember]
        public string IMGroupId { get; set; }


        /// <summary>
        /// StartMeeting is 0 and StopMeeting is 1; Conclude has the same value as StopMeeting.
        /// </summary>
        [DataMember]
        public CustomMeeting customMeeting { get; set; }
    }
}
