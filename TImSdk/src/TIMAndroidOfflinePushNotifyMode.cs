/*
 * Selects between the normal (0) and custom (1) Android offline push notification modes.
 */
namespace TImSdk
{
public       enum TIMAndroidOfflinePushNotifyMode
    {
        /// Android 默认模式
        kTIMAndroidOfflinePushNotifyMode_Normal = 0,
        /// 自定义模式
        kTIMAndroidOfflinePushNotifyMode_Custom = 1

    };

}
