using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.VersionInfo
{
    /// <summary>
    /// 最新版本数据模型
    /// </summary>
    [DataContract]
    public class Versions
    {
        /// <summary>
        /// 版本id
        /// </summary>
        [DataMember]
        public int VersionId { get; set; }

        /// <summary>
        /// 更新路径 
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// 更新内容
        /// </summary>
        [DataMember]
        public string Content { get; set; }

        /// <summary>
        /// 最新版本
        /// </summary>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// 平台
        /// </summary>
        [DataMember]
        public PlatformType Platform { get; set; }

        /// <summary>
        /// 强制更新 0/false 1/true
        /// </summary>
        [DataMember]
        public int ForceUpdate { get; set; }

        /// <summary>
        /// 是否提示更新 0/false 1/true
        /// </summary>        
        [DataMember]
        public int IsNotify { get; set; }

        /// <summary>
        /// 是否当前版本 0/false 1/true
        /// </summary>         
        [DataMember]
        public int IsAvail { get; set; }

        public Versions()
        {

        }

        /// <summary>
        /// 传参构造函数
        /// </summary>
        /// <param name="url"></param>
        /// <param name="content"></param>
        /// <param name="version"></param>
        /// <param name="platformType"></param>
        /// <param name="forceUpdate"></param>
        /// <param name="isNotify"></param>
        public Versions(string url, string content, string version, PlatformType platformType, int forceUpdate, int isNotify)
        {
            Url = url;
            Content = content;
            Version = version;
            Platform = platformType;
            // ForceUpdate and IsNotify are stored as given. They are meant to be 0 or 1, but no
            // range check is made here.
            ForceUpdate = forceUpdate;
            IsNotify = isNotify;
            // A version built this way is always marked current (IsAvail 1). VersionId is not set
            // and stays 0.
            IsAvail = 1;
        }
    }
}
