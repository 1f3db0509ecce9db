using System.ComponentModel;

namespace TImSdk
{
   /// <summary>
   /// Values run 0 to 3. Because 0 is also the default, an unset field reads as a video thumbnail.
   /// </summary>
   public enum TIMDownloadType
    {
        /// <summary>
        /// 视频缩略图
        /// </summary>
        [Description("视频缩略图")]
        kTIMDownload_VideoThumb =0,
        /// <summary>
        /// 文件
        /// </summary>
        [Description("文件")]
        kTIMDownload_File =1,
        /// <summary>
        /// 视频
        /// </summary>
        [Description("视频")]
        kTIMDownload_Video =2,
        /// <summary>
        /// 声音
        /// </summary>
        [Description("声音")]
        kTIMDownload_Sound =3
    }
}
