namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// Identifies one member to remove from one meeting.
    /// </summary>
    public class TalviRixDeleteMembersInfo
    {
        /// <summary>
        /// 会议ID
        /// </summary>
        public string MeetId { get; set; }

        /// <summary>
        /// 会议成员 Id 用户ID
        /// </summary>
        public string UserGuId { get; set; }
    }
}
