/*
 * Video material that holds a relative file path. Its clone copies only that path, and
 * MaterialInfo.Clone copies the shared base fields.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// 视频素材
    /// </summary>
    public class VideoMaterialInfo : MaterialInfo
    {
        /// <summary>
        /// 文件路径（相对路径）
        /// </summary>
        public string File { get; set; }

        protected override MaterialInfo CloneProtected()
        {
            VideoMaterialInfo material = new VideoMaterialInfo()
            {
                File = this.File
            };
            return material;
        }
    }
}
