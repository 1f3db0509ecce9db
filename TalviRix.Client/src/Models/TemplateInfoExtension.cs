/*
 * Gives each template a thumbnail path in the user's temp folder, built as the temp path combined
 * with the template Id plus ".jpg", so the same Id always maps to the same file.
 */
namespace TalviRix.Client.Models
{
    public static class TemplateInfoExtension
    {
        /// <summary>
        /// 模板的缩略图在磁盘上的路径
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public static string TemplateThumbPictureFilePath(this TemplateInfo template)
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"{template.Id}.jpg");
        }
    }
}
