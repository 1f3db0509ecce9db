using System.ComponentModel;

namespace TImSdk
{
    /// <summary>
    /// 网络连接状态。Lives beside NativeTIm because its listener delegate carries it, and TImSdk
    /// builds on this assembly.
    /// </summary>
    public enum TIMNetworkStatus
    {
        [Description("已连接")]
        kTIMConnected = 0,
        [Description("失去连接")]
        kTIMDisconnected = 1,
        [Description("正在连接")]
        kTIMConnecting = 2,
        [Description("连接失败")]
        kTIMConnectFailed = 3
    }

    /// <summary>
    /// 日志级别。Read from Config.json by name or number, and carried by the log delegate.
    /// </summary>
    public enum TIMLogLevel
    {
        kTIMLog_Off = 0,
        kTIMLog_Test = 1,
        kTIMLog_Verbose = 2,
        kTIMLog_Debug = 3,
        kTIMLog_Info = 4,
        kTIMLog_Warn = 5,
        kTIMLog_Error = 6,
        kTIMLog_Assert = 7
    }
}
