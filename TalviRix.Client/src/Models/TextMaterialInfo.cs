/*
 * Text material with a meeting id, font settings and an RGB color. Cloning copies these fields and
 * leaves the base fields to MaterialInfo.Clone.
 */
namespace TalviRix.Client.Models
{
    /// <summary>
    /// 文本素材
    /// </summary>
    public class TextMaterialInfo : MaterialInfo
    {
        public string MeetId { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize { get; set; } = 20;
        /// <summary>
        /// 字体
        /// </summary>
        public string FontFamily { get; set; }


        /// <summary>
        /// 颜色的蓝色通道
        /// </summary>
        public byte B { get; set; } = 255;
        /// <summary>
        /// 颜色的绿色通道
        /// </summary>
        public byte G { get; set; } = 255;
        /// <summary>
        /// 颜色的红色通道
        /// </summary>
        public byte R { get; set; } = 255;
        /// <summary>
        /// With all three channels defaulting to 255, a new text material is white at size 20. The
        /// clone copies the current values, not the defaults, and includes MeetId.
        /// </summary>
        protected override MaterialInfo CloneProtected()
        {
            TextMaterialInfo material = new TextMaterialInfo()
            {
                MeetId=this.MeetId,
                FontSize = this.FontSize,
                FontFamily = this.FontFamily,
                B = this.B,
                G = this.G,
                R = this.R
            };
            return material;
        }
    }
}
