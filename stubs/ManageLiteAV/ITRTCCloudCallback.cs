// Stand-in for the TRTC SDK's managed wrapper (ManageLiteAV): the callback interfaces through which the
// engine reports back to the client, with the members the client implements.
using System;

namespace ManageLiteAV
{
    public interface ITRTCCloudCallback
    {
        void onError(TXLiteAVError errCode, string errMsg, IntPtr arg);
        void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg);
        void onEnterRoom(int result);
        void onExitRoom(int reason);
        void onSwitchRole(TXLiteAVError errCode, string errMsg);
        void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg);
        void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg);
        void onSwitchRoom(TXLiteAVError errCode, string errMsg);
        void onRemoteUserEnterRoom(string userId);
        void onRemoteUserLeaveRoom(string userId, int reason);
        void onUserVideoAvailable(string userId, bool available);
        void onUserSubStreamAvailable(string userId, bool available);
        void onUserAudioAvailable(string userId, bool available);
        void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height);
        void onFirstAudioFrame(string userId);
        void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType);
        void onSendFirstLocalAudioFrame();
        void onRemoteVideoStatusUpdated(string userId, TRTCVideoStreamType streamType, TRTCAVStatusType status, TRTCAVStatusChangeReason reason, IntPtr extrainfo);
        void onUserEnter(string userId);
        void onUserExit(string userId, int reason);
        void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount);
        void onStatistics(TRTCStatistics statis);
        void onConnectionLost();
        void onTryToReconnect();
        void onConnectionRecovery();
        void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);
        void onCameraDidReady();
        void onMicDidReady();
        void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume);
        void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state);
        void onTestMicVolume(uint volume);
        void onTestSpeakerVolume(uint volume);
        void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted);
        void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted);
        void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize);
        void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed);
        void onRecvSEIMsg(string userId, byte[] message, uint msgSize);
        void onStartPublishing(int errCode, string errMsg);
        void onStopPublishing(int errCode, string errMsg);
        void onStartPublishCDNStream(int errCode, string errMsg);
        void onStopPublishCDNStream(int errCode, string errMsg);
        void onSetMixTranscodingConfig(int errCode, string errMsg);
        void onAudioEffectFinished(int effectId, int code);
        void onScreenCaptureCovered();
        void onScreenCaptureStarted();
        void onScreenCapturePaused(int reason);
        void onScreenCaptureResumed(int reason);
        void onScreenCaptureStoped(int reason);
        void onPlayBGMBegin(TXLiteAVError errCode);
        void onPlayBGMProgress(uint progressMS, uint durationMS);
        void onPlayBGMComplete(TXLiteAVError errCode);
        void onSnapshotComplete(string userId, TRTCVideoStreamType type, byte[] data, uint length, uint width, uint height, TRTCVideoPixelFormat format);
        void onLocalRecordBegin(int errCode, string storagePath);
        void onLocalRecording(int duration, string storagePath);
        void onLocalRecordComplete(int errCode, string storagePath);
    }

    public interface ITRTCLogCallback
    {
        void onLog(string log, TRTCLogLevel level, string module);
    }

    /// <summary>Receives decoded video frames of one user's stream (or of the local preview).</summary>
    public interface ITRTCVideoRenderCallback
    {
        void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame);
    }
}
