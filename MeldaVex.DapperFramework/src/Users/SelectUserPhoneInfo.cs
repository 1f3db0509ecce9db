using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 手机查询结论
    /// </summary>
    [DataContract]
    public class SelectUserPhoneInfo
    {
        /// <summary>
        /// 手机UserName
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// 会议id
        /// </summary>        
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 会议角色
        /// </summary>        
        [DataMember]
        public int meetRole { get; set; }

        /// <summary>
        /// 开会时间
        /// </summary>        
        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 会议标题
        /// </summary>       
        [DataMember]
        public string MeetTitle { get; set; }
    }
}
