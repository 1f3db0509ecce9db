/***
 * 
 *   Config  配置类
 */
using Newtonsoft.Json;
using System;
namespace TImSdk
{
    /// <summary>
    /// Root object of the JSON settings file. Json.NET binds keys to these property names, and a
    /// key the file lacks leaves its property null.
    /// </summary>
    public class ConfigSetting
    {
        public SdkInfo sdkInfo { get; set; }

        public SdkConfig sdkConfig { get; set; }

        public TIMSetConfig tIMSetConfig { get; set; }
    }

    public class SdkConfig
    {
        /// <summary>
        /// setting.json 配置文件指针
        /// </summary>
        public string kTIMSdkConfigConfigFilePath { get; set; }

        /// <summary>
        ///  本地存储log日志文件的路径
        /// </summary>
        public string kTIMSdkConfigLogFilePath { get; set; }
        /// <summary>
        /// 解码视频传递给JavaVM指针
        /// </summary>
        public string kTIMSdkConfigJavaVM { get; set; }
    }

    /// <summary>
    /// sdkAppID is an int. A non-numeric value in the file makes deserialization throw, which
    /// Tools.GetConfigSetting catches and turns into a null result.
    /// </summary>
    public class SdkInfo
    {
        /// <summary>
        /// 应用id
        /// </summary>
        public int sdkAppID { get; set; }
        /// <summary>
        /// 用户身份凭证
        /// </summary>
        public string userSign { get; set; }
    }


    /// <summary>
    /// The Object-typed members receive the raw JSON token (for example a JObject), not a typed
    /// object. Readers must cast or convert them.
    /// </summary>
    public class TIMSetConfig
    {

        /// <summary>
        /// 日志级别
        /// </summary>
        public TIMLogLevel kTIMSetConfigLogLevel { get; set; }
        /// <summary>
        /// 回调日志级别
        /// </summary>
        public TIMLogLevel kTIMSetConfigCackBackLogLevel { get; set; }

        /// <summary>
        /// 是否控制台打印日志  指针
        /// </summary>
        public bool kTIMSetConfigIsLogOutputConsole { get; set; }

        /// <summary>
        ///  自定义参数设置   指针
        /// </summary>
        public Object kTIMSetConfigUserConfig { get; set; }
        /// <summary>
        /// 用户自定义的数据
        /// </summary>
        public string kTIMSetConfigUserDefineData { get; set; }

        /// <summary>
        /// http 代理设置 指针
        /// </summary>
        public Object kTIMSetConfigHttpProxyInfo { get; set; }

        /// <summary>
        /// SOCKS5 代理设置  指针
        /// </summary>
        public Object kTIMSetConfigSocks5ProxyInfo { get; set; }
    }

}
