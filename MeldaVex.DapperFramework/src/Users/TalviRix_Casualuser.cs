using System.ComponentModel.DataAnnotations;
using MeldaVex.DapperFramework.Entity;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 临时用户创建视频会议(度友)
    /// </summary>
    public  class TalviRix_Casualuser
    {
        #region 临时用户参数
        public string CasualUserName { get; set; }//临时用户账号
        public string CasualNickName { get; set; }//临时用户昵称
        public string CasualJoinAvatar { get; set; }//临时用户头像
        /// <summary>
        /// Required on these int fields always passes, because an int is never null. An omitted
        /// value binds as 0.
        /// </summary>
        [Required(ErrorMessage = "会议号不能为空")]
        public int CasualMeetRoomNo { get; set; }//参会者会议号
        [Required(ErrorMessage = "会议密码不能为空")]
        public int CasualMeetPwd { get; set; }//参会者会议密码
        /// <summary>
        /// The mic and camera switches are ints here but bools in TalviRix_Casualuser_Subclass.
        /// </summary>
        public int CasualAtuoMic { get; set; }//声音开启
        public int CasualAtuoCamera { get; set; }//摄像头开启
        public string CasualSmsCode { get; set; }//验证码
        public int CasualSmsType { get; set; }//验证码验证类型
        [Required(ErrorMessage = "验证标识不能为空")]
        public int CasualLocalIs { get; set; }//本地标识
        #endregion
    }
}
