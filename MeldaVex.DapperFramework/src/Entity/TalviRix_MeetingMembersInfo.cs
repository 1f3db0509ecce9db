using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{

    /*
     
     会议成员关联类
         
         */
    [DataContract]
    public class TalviRix_MeetingMembersInfo
    {
        /// <summary>
        /// An explicit parameterless constructor, so the class can be constructed without
        /// arguments.
        /// </summary>
        public TalviRix_MeetingMembersInfo()
        {

        }
        /// <summary>
        /// 会议成员 主键
        /// </summary>
        [DataMember]
        public int meetNumberId { get; set; }

        /// <summary>
        /// 会议参会人 Id
        /// </summary>
        [DataMember]
        public string MeetMembersId { get; set; }
        /// <summary>
        /// 会议参会人 Id
        /// </summary>
        [IgnoreDataMember]
        public string UserId => MeetMembersId;
        /// <summary>
        /// 会议ID
        /// </summary>
        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 会议成员类型标识
        /// </summary>
        [DataMember]
        public int meetRole { get; set; }

        /// <summary>
        /// 会议成员 日程
        /// </summary>
        [DataMember]
        public string meetSchedule { get; set; }

        /// <summary>
        /// 会议成员 日程时间
        /// </summary>
        [DataMember]
        public DateTime meetScheduleTime { get; set; }

        /// <summary>
        /// 是否开启组合流
        /// </summary>
        [DataMember]
        public bool IsCombinationStreamEnabled { get; set; } = false;


        /// <summary>
        /// 会议成员 的姓名
        /// </summary>
        [DataMember]
        public string meetName { get; set; }

        /// <summary>
        /// 会议成员 对应的头像
        /// </summary>
        [DataMember]
        public string joinAvatar { get; set; }

        /// <summary>
        /// 会议成员 对应的备注
        /// </summary>
        [DataMember]
        public string JoinRemark { get; set; }
        /// <summary>
        /// 会议成员 对应的logo（例如是哪个权限，游客 嘉宾  在玩的麦等）
        /// </summary>
        [DataMember]
        public string JoinLogo { get; set; }

        /// <summary>
        /// 加入会议的时间
        /// </summary>
        [DataMember]
        public DateTime JoinTime { get; set; }

        /// <summary>
        /// 离开会议的时间
        /// </summary>
        [DataMember]
        public DateTime ExitTime { get; set; }

        /// <summary>
        /// 用户在会议的排序
        /// </summary>
        [DataMember]
        public string meetOrder { get; set; }

        /// <summary>
        /// 左侧评论图片的地址一
        /// </summary>
        [DataMember]
        public string LeftVoiceover { get; set; }

        /// <summary>
        /// 右侧评论图片地址
        /// </summary>
        [DataMember]
        public string RightVoiceover { get; set; }


        /// <summary>
        /// 会议成员 IM在线标识 true代表在线
        /// </summary>
        [DataMember]
        public bool OnlineStatus { get; set; }
    }
}
