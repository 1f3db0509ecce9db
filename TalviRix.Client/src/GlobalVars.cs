namespace TalviRix.Client
{
    public static class GlobalVars
    {
        /// <summary>
        /// 是否初始化IM
        /// </summary>
        public static bool HasInitTim { get; set; }

        /// <summary>
        /// 是否为随机加入会议
        /// </summary>
        public static bool IsCasualJoinMeeting { get; set; }

        /// <summary>
        /// 是否自动开启麦克风
        /// </summary>
        public static bool AutoMic { get; set; } = true;

        /// <summary>
        /// 是否自动开启摄像头
        /// </summary>
        public static bool AutoCamera { get; set; } = true;

        /// <summary>
        /// Defaults to false, unlike AutoMic and AutoCamera, which default to true.
        /// </summary>
        public static bool CanUninitVideo { get; set; } = false;
    }
}
