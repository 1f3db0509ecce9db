/*
 * Mutable video settings for the TRTC SDK, with defaults set by property initializers and the
 * constructor. By default it uses the video-call scene and fit fill mode, with no rotation, no
 * mirroring, small streams off and beauty levels at zero. BeautyStyle stays null until a style is
 * assigned.
 */
using ManageLiteAV;

namespace RENRILIO.Widgets.TXLiteAV
{
    public class TRTCVideoConfig
    {
        public TRTCAppScene AppScene { get; set; } = TRTCAppScene.TRTCAppSceneVideoCall;
        public TRTCVideoEncParam VideoEncParam { get; set; }
        public TRTCVideoEncParam ScreenEncParam { get; set; }
        public TRTCNetworkQosParam NetworkQosParam { get; set; }
        public bool PushSmallVideo { get; set; } = false;
        public bool PlaySmallVideo { get; set; } = false;
        public uint Beauty { get; set; } = 0;
        public uint White { get; set; } = 0;
        public uint Ruddiness { get; set; } = 0;
        public bool IsLocalVideoMirror { get; set; } = false;
        public bool IsRemoteVideoMirror { get; set; } = false;
        public TRTCVideoFillMode VideoFillMode { get; set; } = TRTCVideoFillMode.TRTCVideoFillMode_Fit;
        public TRTCVideoRotation VideoRotation { get; set; } = TRTCVideoRotation.TRTCVideoRotation0;
        public TRTCBeautyStyle? BeautyStyle { get; set; } = null;

        /// <summary>
        /// The camera and screen-sharing encoders both default to 1280x720 landscape at 15 fps with
        /// resolution adjustment enabled. The screen encoder differs only in its higher bitrate,
        /// 1600 against 1200. QoS prefers smoothness and leaves control to the server.
        /// </summary>
        public TRTCVideoConfig()
        {
            VideoEncParam = new TRTCVideoEncParam()
            {
                videoBitrate = 1200,
                videoFps = 15,
                videoResolution = TRTCVideoResolution.TRTCVideoResolution_1280_720,
                resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape,
                enableAdjustRes = true,
            };

            NetworkQosParam = new TRTCNetworkQosParam()
            {
                preference = TRTCVideoQosPreference.TRTCVideoQosPreferenceSmooth,
                controlMode = TRTCQosControlMode.TRTCQosControlModeServer,
            };

            ScreenEncParam = new TRTCVideoEncParam()
            {
                videoBitrate = 1600,
                videoFps = 15,
                videoResolution = TRTCVideoResolution.TRTCVideoResolution_1280_720,
                resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape,
                enableAdjustRes = true,
            };
        }
    }
}
