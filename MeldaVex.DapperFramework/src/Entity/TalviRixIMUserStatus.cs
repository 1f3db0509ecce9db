namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// The user whose IM online status is being queried.
    /// </summary>
    public class TalviRixIMUserStatus
    {
        /// <summary>
        /// UserId IM登录用户 GUID
        /// </summary>
        public string UserGuId { get; set; }
    }
}
