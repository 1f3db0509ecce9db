/*
 * Thin static wrappers over the TImSdkService singleton: Config writes the user sign and app id
 * into its SDK settings, and InitTim and UninitTim start and stop the SDK.
 */
using TImSdk;
using TalviRix.Client.Models;
using NLog;

namespace TalviRix.Client.Common
{
    public static class TimSdkExtension
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Writes both values into the shared singleton's settings, so call it before InitTim for
        /// them to take effect at init.
        /// </summary>
        static public void Config(string usersign, int appId)
        {
            TImSdkService.GetInstance.ConfigSetting.sdkInfo.userSign = usersign;
            TImSdkService.GetInstance.ConfigSetting.sdkInfo.sdkAppID = appId;
        }

        static public void InitTim()
        {
            TImSdkService.GetInstance.InitTImSdk();
        }

        static public void UninitTim()
        {
            TImSdkService.GetInstance.UnInitTImSdk();
        }
    }
}
