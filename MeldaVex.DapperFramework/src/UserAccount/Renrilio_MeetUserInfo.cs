using MeldaVex.DapperFramework.Entity;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.UserAccount
{
    /// <summary>
    /// 用户会议（邮件使用）
    /// </summary>
    [DataContract]
    public class Renrilio_MeetUserInfo : TalviRix_User
    {
        /// <summary>
        /// 参数Id
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 会议主题
        /// </summary>
        [DataMember]
        public string MeetTitle { get; set; }
    }
}
