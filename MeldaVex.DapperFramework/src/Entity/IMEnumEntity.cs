using System.ComponentModel;

namespace  MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// 消息种类
    /// </summary>
    public enum CustomMessageType
    {
        /// <summary>
        /// Sent to one receiver.
        /// </summary>
        [Description("单条指令")]
        Instructions=0,
        /// <summary>
        /// Sent to all receivers in the list.
        /// </summary>
        [Description("群发指令")]
        GroupInstructions=1,
        /// <summary>Name the client gives Instructions.</summary>
        下达命令 = Instructions,
        /// <summary>Name the client gives GroupInstructions.</summary>
        下达命令给操作者 = GroupInstructions
    }

    /// <summary>
    /// 消息列表
    /// </summary>
    public enum CustomCommand
    {
        /// <summary>
        /// Numeric values travel in websocket messages, so existing numbers must stay fixed and new
        /// commands take the next free number.
        /// </summary>
        [Description("全体静音")]
        CloseMike=0,
        /// <summary>
        /// Undoes CloseMike.
        /// </summary>
        [Description("解除全体静音")]
        OpenMikeAll=1,
        /// <summary>
        /// Speaker layout.
        /// </summary>
        [Description("演讲者模式")]
        Teaching_Mode =2,
        /// <summary>
        /// Gallery layout.
        /// </summary>
        [Description("画廊模式")]
        A_full_Discussion=3,
        /// <summary>
        /// Mutes a user's chat.
        /// </summary>
        [Description("禁言")]
        ShutUp=4,
        /// <summary>
        /// Names an assistant.
        /// </summary>
        [Description("指定助教")]
        Designated_Moderator=5,
        /// <summary>
        /// Rename notice; the name is in ReNameInfo.
        /// </summary>
        [Description("改名通知")]
        NameInform= 6,
        /// <summary>
        /// Removes a user from the meeting.
        /// </summary>
        [Description("移除会议")]
        MeetingUserRemove=7,
        /// <summary>
        /// Asks a guest to turn the camera on.
        /// </summary>
        [Description("请求开启某个嘉宾摄像头")]
        RequestOpenUserCamera=8,
        /// <summary>
        /// Turns a guest's camera off.
        /// </summary>
        [Description("关闭某个嘉宾摄像头")]
        RequestCloseUserCamera=9,
        /// <summary>
        /// Request for assistant rights.
        /// </summary>
        [Description("申请助教权限")]
        TheHostPermissions=10,        
        /// <summary>
        /// Opens an expert's screen share.
        /// </summary>
        [Description("打开专家屏幕共享")]
        OpenScreen=11,
        /// <summary>
        /// Stops a user's screen share.
        /// </summary>
        [Description("关闭某个用户屏幕共享")]
        OverScreen=12,
        /// <summary>
        /// Single sign-on notice.
        /// </summary>
        [Description("单点登录")]
        Userline=13,
        /// <summary>
        /// Pins a guest to the top.
        /// </summary>
        [Description("嘉宾置顶")]
        GuestTop=14,
        /// <summary>
        /// Turns one guest's audio on.
        /// </summary>
        [Description("开启单个嘉宾音频")]
        OpenMic=15,
        /// <summary>
        /// Turns one guest's audio off.
        /// </summary>
        [Description("关闭单个嘉宾音频")]
        CloseMic=16,
        /// <summary>
        /// Page turn of the assistant's combined stream.
        /// </summary>
        [Description("助教组合流翻页")]
        CombinationStream=17,
        /// <summary>
        /// Starts a joint-mic request; caller data is in EvenMichaelsInfo.
        /// </summary>
        [Description("发起连麦申请")]
        EvenMichaelStart=18,
        /// <summary>
        /// Hang-up or refusal of a joint-mic request.
        /// </summary>
        [Description("挂断或者拒绝连麦")]
        EvenMichaelNo= 19,
        /// <summary>
        /// Joint mic switched on.
        /// </summary>
        [Description("连麦状态开启")]
        OnEvenMichael=20,
        /// <summary>
        /// Joint mic switched off.
        /// </summary>
        [Description("连麦状态关闭")]
        OffEvenMichael=21,
        /// <summary>Meeting dissolved by the super administrator.</summary>
        SUPERDISsolutionMEETING = 22,
        /// <summary>Sender's name for CloseMike.</summary>
        CloseMicAll = CloseMike,
        /// <summary>Receiver's name for CloseMike.</summary>
        Mic_Off = CloseMike,
        /// <summary>Sender's name for OpenMikeAll.</summary>
        OpenMicAll = OpenMikeAll,
        /// <summary>Receiver's name for OpenMikeAll.</summary>
        Mic_On = OpenMikeAll,
        /// <summary>Receiver's name for ShutUp.</summary>
        NoSpeaking = ShutUp,
        /// <summary>Sender's name for Designated_Moderator (host hand-over).</summary>
        AssignMaster = Designated_Moderator,
        /// <summary>Receiver's name for Designated_Moderator (host hand-over).</summary>
        ChangeDirector = Designated_Moderator,
        /// <summary>Sender's name for NameInform.</summary>
        GuestModifyName = NameInform,
        /// <summary>Receiver's name for NameInform.</summary>
        Rename = NameInform,
        /// <summary>Director console's name for NameInform.</summary>
        CMD_WS_MEETING_RENAME = NameInform,
        /// <summary>Sender's name for MeetingUserRemove.</summary>
        RemoveGuest = MeetingUserRemove,
        /// <summary>Receiver's name for MeetingUserRemove.</summary>
        Remove_Attendee = MeetingUserRemove,
        /// <summary>Sender's name for RequestOpenUserCamera.</summary>
        GuestOpenCamera = RequestOpenUserCamera,
        /// <summary>Receiver's name for RequestOpenUserCamera.</summary>
        ControlCameraOn = RequestOpenUserCamera,
        /// <summary>Sender's name for RequestCloseUserCamera.</summary>
        GuestCloseCamera = RequestCloseUserCamera,
        /// <summary>Receiver's name for RequestCloseUserCamera.</summary>
        Camera_Off = RequestCloseUserCamera,
        /// <summary>Receiver's name for OpenScreen.</summary>
        Host_AllOpenShareScreen = OpenScreen,
        /// <summary>Sender's and receiver's name for OverScreen.</summary>
        Guest_OpenShareScreen = OverScreen,
        /// <summary>Sender's name for GuestTop.</summary>
        声道置顶 = GuestTop,
        /// <summary>Director console's name for GuestTop.</summary>
        DermeetSelectAttendeeSecretary = GuestTop,
        /// <summary>Sender's name for OpenMic.</summary>
        OnMic = OpenMic,
        /// <summary>Receiver's name for OpenMic.</summary>
        Microphone_BreakOn = OpenMic,
        /// <summary>Sender's name for CloseMic.</summary>
        OffMic = CloseMic,
        /// <summary>Receiver's name for CloseMic.</summary>
        Microphone_BreakOff = CloseMic,
        /// <summary>Sender's name for CombinationStream (page turn).</summary>
        Page = CombinationStream,
        /// <summary>Director console's name for CombinationStream.</summary>
        SocketCommandSendRequest = CombinationStream,
        /// <summary>Director console's name for CombinationStream.</summary>
        UpdateLeader = CombinationStream,
        /// <summary>Host's name for EvenMichaelStart.</summary>
        EvenMichaelEnable = EvenMichaelStart,
        /// <summary>Host's name for OffEvenMichael.</summary>
        EvenMichaelDisable = OffEvenMichael
    }

    /// <summary>
    /// Status of a joint-mic request; 0 means agreed, so an unset value reads as agreed.
    /// </summary>
    public enum CustomEvenStatus
    {
        /// <summary>
        /// Request agreed.
        /// </summary>
        [Description("已同意")]
        MeetEvenOK=0, 
        /// <summary>
        /// Request refused.
        /// </summary>
        [Description("已拒绝")]
        MeetEvenNo=1, 
        /// <summary>
        /// Call hung up.
        /// </summary>
        [Description("已挂断")]
        MeetEvenCancel=2, 
        /// <summary>
        /// Not yet reviewed.
        /// </summary>
        [Description("未审核")]
        MeetCheckNo=3, 
        /// <summary>Name the client gives MeetEvenOK.</summary>
        正常 = MeetEvenOK,
        /// <summary>Name the client gives MeetEvenNo.</summary>
        拒绝接受 = MeetEvenNo,
        /// <summary>Name the client gives MeetEvenCancel (hang-up).</summary>
        挂起设置 = MeetEvenCancel,
        /// <summary>Name the client gives MeetCheckNo (awaiting review).</summary>
        等待结果 = MeetCheckNo,
    }


    /// <summary>
    /// 观众类型
    /// </summary>
    public enum CustomMembers
    {
        /// <summary>
        /// 一级嘉宾
        /// </summary>
        [Description("一级嘉宾")]
        Guests1 = 1,

        /// <summary>
        /// 二级嘉宾
        /// </summary>
        [Description("二级嘉宾")]
        Guests2 = 2,

        /// <summary>
        /// 观众
        /// </summary>
        [Description("观众")]
        Audience = 3,

        /// <summary>
        /// 秘书
        /// </summary>
        [Description("秘书")]
        Secretary = 4,

        /// <summary>
        /// 导播
        /// </summary>
        [Description("导播")]
        Director = 5,

        /// <summary>
        /// 助教
        /// </summary>
        [Description("助教")]
        Compere=6,
        /// <summary>Host: the same role as Compere (meetRole 6).</summary>
        Chair = Compere,
        /// <summary>主持人 (host): the same role as Compere.</summary>
        主持人 = Compere,
        /// <summary>Director console user: the same role as Director (meetRole 5).</summary>
        Announcer = Director,
        /// <summary>导播: the Director role.</summary>
        导播 = Director,
        /// <summary>导演: the Director role.</summary>
        导演 = Director
    }


    /// <summary>
    /// 投票取消
    /// </summary>
    public enum CustomCancel
    {
        /// <summary>
        /// Cancel failed.
        /// </summary>
        CANCELFALL =0,
        /// <summary>
        /// Cancel succeeded.
        /// </summary>
        CANCELSUCCESS = 1,
    }

    /// <summary>
    /// Commentator side; values are stored, so keep 0 for left and 1 for right.
    /// </summary>
    public enum CustomMeetingMembersInfo
    {
        /// <summary>
        /// 左解说
        /// </summary>
        LeftVoiceover=0,
        /// <summary>
        /// 右解说
        /// </summary>
        RightVoiceover= 1
    }

    /// <summary>
    /// 会议状态
    /// </summary>
    public enum RenrilioUserSchedule
    {
        /// <summary>
        /// 所有
        /// </summary>
        AllSchedule = 0,
        /// <summary>
        /// 当前
        /// </summary>
        CurrentSchedule = 1
        
    }

    /// <summary>
    /// 会议状态
    /// </summary>
    public enum CustomStatus
    {
        /// <summary>
        /// 未开始
        /// </summary>
        [Description("未开始")]
        MeetNotlive = 0,
        /// <summary>
        /// 直播中
        /// </summary>
        [Description("直播中")]
        MeetOnGoing = 1,
        /// <summary>
        /// 已结束
        /// </summary>
        [Description("已结束")]
        MeetHasEnded = 2,
        /// <summary>Name the client gives MeetNotlive (waiting to start).</summary>
        Wait = MeetNotlive
    }

    /// <summary>
    /// 会议状态
    /// </summary>
    public enum CustomLive
    {
        /// <summary>
        /// 全部
        /// </summary>
        [Description("全部直播")]
        Alllive = 0,
        /// <summary>
        /// 未开始
        /// </summary>
        [Description("未开始")]
        Notlive = 1,
        /// <summary>
        /// 直播中
        /// </summary>
        [Description("进行中")]
        OnGoing = 2,
        /// <summary>
        /// 已结束
        /// </summary>
        [Description("已结束")]
        HasEnded = 3
    }

    /// <summary>
    /// 直播类型
    /// </summary>
    public enum CustomLiveType
    {
        /// <summary>
        /// 新广
        /// </summary>
        [Description("新广科技")]
        XinGuang = 1,
        /// <summary>
        /// 目睹
        /// </summary>
        [Description("目睹直播")]
        WatchingLive = 2
    }

    /// <summary>
    /// Start or stop of a meeting's IM group.
    /// </summary>
    public enum CustomMeeting
    {
        /// <summary>
        /// Meeting started.
        /// </summary>
        StartMeeting=0,
        /// <summary>
        /// Meeting stopped.
        /// </summary>
        StopMeeting=1,
        /// <summary>Name the client gives StopMeeting.</summary>
        Conclude = StopMeeting
    }
}
