using System.ComponentModel.DataAnnotations;
using MeldaVex.DapperFramework.Entity;
using Newtonsoft.Json;

namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 临时用户创建视频会议(度友)
    /// </summary>
    public  class TalviRix_Casualuser_Subclass
    {
        #region 临时用户参数

        /// <summary>
        /// This class repeats TalviRix_Casualuser's fields rather than inheriting them, and adds the
        /// guest guid, meeting id and token. A change to one class is not picked up by the other.
        /// </summary>
        public string CasualUserGuId { get; set; }//临时用户GUid
        public string CasualMeetId { get; set; }//临时用户参会GUid
        public string Token { get; set; }//临时用户Token
        public string CasualUserName { get; set; }//临时用户账号
        public string CasualNickName { get; set; }//临时用户昵称
        public string CasualJoinAvatar { get; set; }//临时用户头像
        /// <summary>
        /// Required on these int and bool fields always passes, since value types are never null.
        /// An omitted field arrives as 0 or false.
        /// </summary>
        [Required(ErrorMessage = "会议号不能为空")]
        public int CasualMeetRoomNo { get; set; }//参会者会议号
        [Required(ErrorMessage = "会议密码不能为空")]
        public int CasualMeetPwd { get; set; }//参会者会议密码
        public bool CasualAtuoMic { get; set; }//声音开启
        public bool CasualAtuoCamera { get; set; }//摄像头开启
        public string CasualSmsCode { get; set; }//验证码
        public int CasualSmsType { get; set; }//验证码验证类型
        [Required(ErrorMessage = "验证标识不能为空")]
        public bool CasualLocalIs { get; set; }//本地标识
        #endregion
    }
}
