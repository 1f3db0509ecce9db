/*
 * Image material that holds a relative file path. Its clone copies only that path, and
 * MaterialInfo.Clone copies the shared base fields.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// 图片
    /// </summary>
    public class ImageMaterialInfo : MaterialInfo
    {
        /// <summary>
        /// 文件路径（相对路径）
        /// </summary>
        public string File { get; set; }

        protected override MaterialInfo CloneProtected()
        {
            ImageMaterialInfo material = new ImageMaterialInfo()
            {
                File = this.File
            };
            return material;
        }
    }
}
