/*
 * Data contract giving a guest, by GuestGuid, a nickname for one meeting, MeetId.
 */
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class TalviRix_NickName
    {
        [DataMember]
        public string MeetId { get; set; }

        [DataMember]
        public string MeetingNickName { get; set; }

        [DataMember]
        public string GuestGuid { get; set; }
    }
}
