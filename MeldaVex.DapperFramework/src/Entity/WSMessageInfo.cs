using System.Collections.Generic;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Websocket command message; sub-objects are created up front so a reader never finds them
    /// null even when the command does not use them.
    /// </summary>
    public class WSMessageInfo
    {
        /// <summary>
        /// Which command this is; unset is 0, which is CloseMike.
        /// </summary>
        public CustomCommand Command { get; set; }

        /// <summary>
        /// Routing: receivers, targets, sender and meeting.
        /// </summary>
        public WebSocketCommand SocketCommand { get; set; } = new WebSocketCommand();

        /// <summary>
        /// Used by guest-2 connection messages.
        /// </summary>
        public Guest2Info Guest2Infos { get; set; } = new Guest2Info();

        /// <summary>
        /// Used by countdown messages.
        /// </summary>
        public CustomCount customCount { get; set; } = new CustomCount();

        /// <summary>
        /// Used by rename messages.
        /// </summary>
        public ReNameInfo ReNameInfos { get; set; } = new ReNameInfo();

        /// <summary>
        /// Used by joint-mic messages.
        /// </summary>
        public EvenMichaelsInfo evenMichaels { get; set; } = new EvenMichaelsInfo();
    }

    /// <summary>
    /// webSocket配置信息
    /// </summary>
    public class WebSocketCommand
    {
        /// <summary>
        /// 获取或设置 接收人userGuid列表
        /// </summary>
        public IEnumerable<string> ReceiverUserGuid { get; set; }

        /// <summary>
        /// 获取或设置 被操作人userGuid列表
        /// </summary>
        public IEnumerable<string> OperatingUserGuid { get; set; }

        /// <summary>
        /// 获取或设置 消息发送类型
        /// </summary>
        public CustomMessageType MessageType { get; set; }

        /// <summary>
        /// 获取或设置 发送消息者userGuid
        /// </summary>
        public string SendUserGuid { get; set; }

        /// <summary>
        /// 获取或设置 发送人会议人员类型
        /// </summary>
        public CustomMembers  MembersUser { get; set; }

        /// <summary>
        /// 获取或设置 会议Id
        /// </summary>
        public string MeetId { get; set; }
    }

    /// <summary>
    /// 访客二连接相关
    /// </summary>
    public class Guest2Info
    {
        /// <summary>
        /// 获取或设置 修改名称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 获取或设置 验证消息
        /// </summary>
        public string Guest2Message { get; set; }

        /// <summary>
        /// 获取或设置 IP地址则
        /// </summary>
        public string Address { get; set; }
    }


    /// <summary>
    /// 改名
    /// </summary>
    public class ReNameInfo
    {
        /// <summary>
        /// 获取或设置 名称
        /// </summary>
        public string Name { get; set; }
    }


    /// <summary>
    /// 倒计时
    /// </summary>
    public class CustomCount
    {
        /// <summary>
        /// 获取或设置 是否展示   True显示倒计时  False 隐藏
        /// </summary>
        public bool Countdown { get; set; }


        /// <summary>
        /// 获取或设置 倒计时时间
        /// </summary>
        public int? CountdownTime { get; set; }
    }


    /// <summary>
    /// 连麦消息
    /// </summary>
    public class EvenMichaelsInfo
    {
        /// <summary>
        /// 获取或设置 名称
        /// </summary>
        public string EvenName { get; set; }


        /// <summary>
        /// 获取或设置 手机号
        /// </summary>
        public string EvenPhone { get; set; }
    }
}
