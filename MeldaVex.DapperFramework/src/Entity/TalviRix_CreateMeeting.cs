/*
 * Carries the fields used to create a meeting, each marked Required with its own error message for
 * DataAnnotations validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MeldaVex.DapperFramework.Entity
{
    /// <summary>
    /// For string members, Required rejects null, empty and whitespace-only text. MeetPwd starts as
    /// an empty string, so a request that never sets it fails validation.
    /// </summary>
    public class TalviRix_CreateMeeting
    {
        /// <summary>
        /// 标题
        /// </summary>
		[Required(ErrorMessage = "标题不能为空")]
        public string MeetTitle { get; set; }
        /// <summary>
        /// 会诊时间
        /// </summary>
		[Required(ErrorMessage = "开始时间不能为空")]
        public DateTime StartTime { get; set; }

        [Required(ErrorMessage = "会议状态不能为空")]
        public CustomStatus MeetStatus { get; set; }

        /// <summary>
        /// 组织方
        /// </summary>
		[Required(ErrorMessage = "组织方不能为空")]
        public string MeetOrigin { get; set; }


        /// <summary>
        /// 会议独家提供商
        /// </summary>
		[Required(ErrorMessage = "会议独家提供商不能为空")]
        public string Title { get; set; }

        /// <summary>
        /// 会议结束时间
        /// </summary>
		[Required(ErrorMessage = "结束时间不能为空")]
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 房间密码
        /// </summary>
        [Required(ErrorMessage = "房间密码不能为空")]
        public string MeetPwd { get; set; } = "";
    }
}
