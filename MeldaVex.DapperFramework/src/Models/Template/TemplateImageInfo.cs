/*
 * Carries one image URL string and no other data.
 */
namespace MeldaVex.DapperFramework.Models.Template
{
    public class TemplateImageInfo
    {
        /// <summary>
        /// 图片Url
        /// </summary>
        public string ImageUrl { get; set; }
    }
}
