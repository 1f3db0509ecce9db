/*
 * Groups four lists of text for a meeting, each a data member behind a get-only property. Every
 * getter creates its list on first access, so callers add entries to the returned list and never
 * receive null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class RenrilioWebResouce
    {
        /// <summary>
        /// 专家介绍
        /// </summary>
        [DataMember]
        public List<string> ExpertIntroduction
        {
            get
            {
                // The list is created once, on the first access. Later reads return the same
                // instance, so entries added by one caller are seen by the next.
                if (_ExpertIntroduction == null) { _ExpertIntroduction = new System.Collections.Generic.List<string>(); }
                return _ExpertIntroduction;
            }
        }
        private List<string> _ExpertIntroduction = null;

        /// <summary>
        /// 会议日程
        /// </summary>
        [DataMember]
        public List<string> MeetingSchedule
        {
            get
            {
                // Same lazy rule as ExpertIntroduction: a null field is swapped for an empty list
                // before it is returned.
                if (_MeetingSchedule == null) { _MeetingSchedule = new System.Collections.Generic.List<string>(); }
                return _MeetingSchedule;
            }
        }
        private List<string> _MeetingSchedule = null;

        /// <summary>
        /// 广告词
        /// </summary>
        [DataMember]
        public List<string> Advertisement
        {
            get
            {
                if (_Advertisement == null) { _Advertisement = new System.Collections.Generic.List<string>(); }
                return _Advertisement;
            }
        }
        private List<string> _Advertisement = null;

        /// <summary>
        /// 特别声明事项
        /// </summary>
        [DataMember]
        public List<string> Disclaimer
        {
            get
            {
                if (_Disclaimer == null) { _Disclaimer = new System.Collections.Generic.List<string>(); }
                return _Disclaimer;
            }
        }
        private List<string> _Disclaimer = null;

    }
}
