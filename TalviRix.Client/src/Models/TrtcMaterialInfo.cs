/*
 * Camera picture material that holds a user id. Its clone copies only that id, and
 * MaterialInfo.Clone copies the shared base fields.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// Trtc 画面（摄像头）
    /// </summary>
    public class TrtcMaterialInfo : MaterialInfo
    {
        /// <summary>
        /// 用户编号
        /// </summary>
        public string UserId { get; set; }

        protected override MaterialInfo CloneProtected()
        {
            TrtcMaterialInfo material = new TrtcMaterialInfo()
            {
                UserId = this.UserId
            };
            return material;
        }
    }
}
