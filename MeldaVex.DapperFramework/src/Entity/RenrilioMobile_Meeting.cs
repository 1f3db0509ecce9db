/*
 * Extends the base meeting contract with a member role and an image URL, serialized together with
 * the inherited data members.
 */
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class RenrilioMobile_Meeting : TalviRix_Meeting
    {
        [DataMember]
        public int meetRole { get; set; }

        /// <summary>
        /// 观看人头像、头像的URL
        /// </summary>
        [DataMember]
        public string MeetMembersImageUrl { get; set; }

    }
}
