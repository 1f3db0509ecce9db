using System;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    /*
     
     
     会议基本类
         
         */
    [DataContract]
    public class TalviRix_Meeting
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// 会议ID
        /// </summary>

        [DataMember]
        public string MeetId { get; set; }

        /// <summary>
        /// 创建会议人的ID
        /// </summary>
        [DataMember]
        public string UserGuid { get; set; }

        /// <summary>
        /// 授权类型
        /// </summary>
        [DataMember]
        public TalviRixUserAuthorizationStatus AuthorizationId { get; set; }

        /// <summary>
        /// 会议号
        /// </summary>
        [DataMember]
        public int MeetRoomNo { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DataMember]
        public string MeetTitle { get; set; }

        /// <summary>
        /// 会诊时间
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 会议状态
        /// </summary>
        [DataMember]
        public CustomStatus MeetStatus { get; set; }

        /// <summary>
        /// 组织方
        /// </summary>
        [DataMember]
        public string MeetOrigin { get; set; }
        /// <summary>
        ///会议价格
        /// </summary>
        [DataMember]
        public decimal Price { get; set; } = 0;

        /// <summary>
        /// 会议IM群组ID
        /// </summary>
        [DataMember]
        public string IMGroupId { get; set; }

        /// <summary>
        /// 会议直播状态
        /// </summary>
        [DataMember]
        public int IsLive { get; set; }


        /// <summary>
        /// 会议独家提供商
        /// </summary>
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// 会议结束时间
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; set; }

        /// <summary>
        ///会议点击量
        /// </summary>
        [DataMember]
        public int Hits { get; set; }

        /// <summary>
        ///会议虚拟数值
        /// </summary>
        [DataMember]
        public int Virtual { get; set; }

        /// <summary>
        /// 会议日程图片地址
        /// </summary>
        [DataMember]
        public string MeetScheduleImageUrl { get; set; }
        /// <summary>
        ///会议直播视频推流流地址
        /// </summary>
        [DataMember]
        public string PushStraeamAddress { get; set; } = "";

        /// <summary>
        ///会议积分设置
        /// </summary>
        [DataMember]
        public int MeetScore { get; set; } = 0;

        /// <summary>
        ///会议直播视频录制地址
        /// </summary>
        [DataMember]
        public string RecordAddess { get; set; } = "";

        /// <summary>
        ///直播互动类型 公有直播  460200 私有直播 460201
        /// </summary>
        [DataMember]
        public int LiveType { get; set; }

        /// <summary>
        /// 会议背景
        /// </summary>
        [DataMember]
        public string MeetBackground { get; set; } = "";

        /// <summary>
        /// 430 会议 yt会议Id
        /// </summary>
        [DataMember]
        public int YtVideoMeetingId { get; set; }
        /// <summary>
        /// 房间密码
        /// </summary>
        [DataMember]
        public string MeetPwd { get; set; } = "";

    }
}
