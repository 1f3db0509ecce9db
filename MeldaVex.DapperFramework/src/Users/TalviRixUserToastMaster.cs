/*
 * Request model that names a meeting, a user and an assigned user by guid. All three are Required,
 * so data-annotation validation rejects null, empty or whitespace values with the matching
 * message.
 */
using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Users
{
    public class TalviRixUserToastMaster
    {
        #region Renrilio_MeetUserSon
        /// <summary>
        /// 会议Id
        /// </summary>
        [Required(ErrorMessage = "会议不能为空")]
        public string MeetId { get; set; }
        /// <summary>
        /// 用户Guid
        /// </summary>
        [Required(ErrorMessage = "UserGuid不能为空")]
        public string UserGuid { get; set; }


        /// <summary>
        /// 授权用户Guid
        /// </summary>
        [Required(ErrorMessage = "UserGuidAssign不能为空")]
        public string UserGuidAssign { get; set; }
        #endregion
    }
}
