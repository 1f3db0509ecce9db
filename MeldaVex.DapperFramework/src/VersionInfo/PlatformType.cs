/*
 * Client platforms numbered 0 to 3, each with a matching Description; WindowsWpf64 is another name
 * for PC, value 2.
 */
using System.ComponentModel;

namespace MeldaVex.DapperFramework.VersionInfo
{
    public enum PlatformType
    {
        [Description("IOS")]
        IOS = 0,
        [Description("Android")]
        Android = 1,
        [Description("PC")]
        PC = 2,
        [Description("MAC")]
        MAC=3,
        /// <summary>Name the client gives PC.</summary>
        WindowsWpf64 = PC,
    }
}
