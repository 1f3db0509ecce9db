using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Meeting schedule entry as shown to a user; StartTime and EndTime are non-nullable, so an
    /// unset value reads as DateTime.MinValue.
    /// </summary>
    [DataContract]
    public class TalviRix_UserSchedule
    {

         
         /// <summary>
         /// Meeting this schedule entry refers to.
         /// </summary>
         [DataMember] 
         public  string MeetId { get; set; }

       
         /// <summary>
         /// Member record of the user within the meeting.
         /// </summary>
         [DataMember]
         public string MeetMembersId { get; set; }


        /// <summary>
        /// 获取或设置 医学名称
        /// </summary>
         [DataMember]
        public string meetName { get; set; }

        /// <summary>
        /// 获取或设置 混合云头像
        /// </summary>
         [DataMember]
        public string joinAvatar { get; set; }

         /// <summary>
         ///  获取或设置 议题
         /// </summary>
         [DataMember]
         public string MeetTitle { get; set; }

         /// <summary>
         /// 获取或设置 课程来源
         /// </summary>
         [DataMember]
         public string MeetOrigin{ get; set; }

         /// <summary>
         /// 获取或设置 开始时间
         /// </summary>
         [DataMember]
         public DateTime StartTime { get; set; }

         /// <summary>
         /// 获取或设置 结束时间
         /// </summary>
         [DataMember]
         public DateTime EndTime { get; set; }
    }
}
