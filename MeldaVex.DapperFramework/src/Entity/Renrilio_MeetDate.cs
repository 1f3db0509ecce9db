/*
 * Carries a start and an end DateTime, DATE_S and DATE_E, as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class Renrilio_MeetDate
    {
        [DataMember]
        public System.DateTime DATE_S { get; set; }

        [DataMember]
        public System.DateTime DATE_E { get; set; }

    }
}
