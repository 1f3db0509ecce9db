/*
 * Serializable pair of a numeric live type id and a live provider name.
 */
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class Renrilio_MeetingLive
    {
        [DataMember]
        public int LiveTypeId { get; set; }

        [DataMember]
        public string LiveCompany { get; set; }
    }
}
