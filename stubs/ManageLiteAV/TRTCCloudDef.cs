// Stand-in for the TRTC SDK's managed wrapper (ManageLiteAV, Tencent's real-time audio/video SDK, which
// cannot be had here): the enums and parameter/data types the client uses. Data types are classes, as the
// wrapper's ref structs are reference types in C#.
using System;

namespace ManageLiteAV
{
    public enum TRTCAppScene { TRTCAppSceneVideoCall = 0, TRTCAppSceneLIVE = 1 }

    /// <summary>
    /// Only the anchor role is declared, while the SDK also defines the audience role as 21.
    /// </summary>
    public enum TRTCRoleType { TRTCRoleAnchor = 20 }

    /// <summary>
    /// The SDK's small stream, value 1, is not declared here.
    /// </summary>
    public enum TRTCVideoStreamType { TRTCVideoStreamTypeBig = 0, TRTCVideoStreamTypeSub = 2 }

    public enum TRTCVideoResolution { TRTCVideoResolution_1280_720 = 112 }

    public enum TRTCVideoResolutionMode { TRTCVideoResolutionModeLandscape = 0 }

    public enum TRTCAudioQuality { TRTCAudioQualityDefault = 2 }

    public enum TRTCDeviceType { TRTCDeviceTypeMic = 0, TRTCDeviceTypeSpeaker = 1, TRTCDeviceTypeCamera = 2 }

    public enum TRTCDeviceState { }

    public enum TRTCScreenCaptureSourceType { TRTCScreenCaptureSourceTypeWindow = 0, TRTCScreenCaptureSourceTypeScreen = 1 }

    public enum TRTCVideoFillMode { TRTCVideoFillMode_Fit = 1 }

    public enum TRTCVideoRotation { TRTCVideoRotation0 = 0 }

    public enum TRTCBeautyStyle { }

    public enum TRTCVideoQosPreference { TRTCVideoQosPreferenceSmooth = 1 }

    public enum TRTCQosControlMode { TRTCQosControlModeServer = 1 }

    public enum TRTCVideoPixelFormat { TRTCVideoPixelFormat_BGRA32 = 2 }

    public enum TRTCVideoBufferType { TRTCVideoBufferType_Buffer = 1 }

    public enum TRTCLogLevel { }

    public enum TRTCAVStatusType { }

    public enum TRTCAVStatusChangeReason { }

    public enum TXLiteAVError { ERR_ROOM_ENTER_FAIL = -3301 }

    public enum TXLiteAVWarning { }

    /// <summary>
    /// Holds only the fields the client fills, while the SDK's TRTCParams also carries a string
    /// room id, a stream id and a record id.
    /// </summary>
    public class TRTCParams
    {
        public uint sdkAppId;
        public uint roomId;
        public string userId;
        public string userSig;
        public string privateMapKey;
        public string businessInfo;
        public TRTCRoleType role;
    }

    public class TRTCVideoEncParam
    {
        public TRTCVideoResolution videoResolution;
        public TRTCVideoResolutionMode resMode;
        public uint videoFps;
        public uint videoBitrate;
        public bool enableAdjustRes;
    }

    public class TRTCNetworkQosParam
    {
        public TRTCVideoQosPreference preference;
        public TRTCQosControlMode controlMode;
    }

    public class TRTCQualityInfo
    {
        public string userId;
    }

    public class TRTCVolumeInfo
    {
        public string userId;
        public uint volume;
    }

    public class TRTCVideoFrame
    {
        public byte[] data;
        public uint width;
        public uint height;
    }

    public class TRTCScreenCaptureSourceInfo
    {
        public TRTCScreenCaptureSourceType type;
        public IntPtr sourceId;
        public string sourceName;
    }

    public class TRTCScreenCaptureProperty { }

    public class SIZE
    {
        public int cx;
        public int cy;
    }

    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public class TRTCStatistics { }

    public class TRTCSpeedTestResult { }
}
