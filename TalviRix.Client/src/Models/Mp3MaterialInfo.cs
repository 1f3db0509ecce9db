/*
 * Mp3 audio material that holds a relative file path. Its clone copies only that path, and
 * MaterialInfo.Clone copies the shared base fields.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// Mp3 音频素材
    /// </summary>
    public class Mp3MaterialInfo : MaterialInfo
    {
        /// <summary>
        /// 文件路径（相对路径）
        /// </summary>
        public string File { get; set; }

        protected override MaterialInfo CloneProtected()
        {
            Mp3MaterialInfo material = new Mp3MaterialInfo()
            {
                File = this.File
            };
            return material;
        }
    }
}
