/*
 * Adds a serialized UserName to the inherited meeting-member contract, whose own data members
 * serialize with it.
 */
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{

    [DataContract]
    public class RenrilioMobile_MeetingMembersInfo : TalviRix_MeetingMembersInfo
    {
        /// <summary>
        /// 会议成员 的姓名
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

    }
}
