namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 视频会议默认用户类
    /// </summary>
    public class TalviRixInitialize
    {
        /// <summary>
        /// 用户Guid
        /// </summary>
        public string UserGuid { get; set; }
    }
}
