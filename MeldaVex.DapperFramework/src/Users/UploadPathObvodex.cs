namespace MeldaVex.DapperFramework.Users
{
    /// <summary>
    /// 上传文件路径相关地址
    /// </summary>
    public class UploadPathObvodex
    {
        /// <summary>
        /// 基础路径
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// 图片上传路径
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// 默认户头像路径
        /// </summary>
        public string DefaultFaceUrl { get; set; }

        /// <summary>
        /// url地址协议方式
        /// </summary>
        public string UrlScheme { get; set; }


    }
}
