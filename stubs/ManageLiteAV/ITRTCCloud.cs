// Stand-in for the TRTC SDK's managed wrapper (ManageLiteAV): the shared engine. It captures, encodes
// and sends nothing and produces no frames; it keeps the room and screen-capture state and answers
// room entry, exit and screen sharing through the registered callbacks after the call has returned,
// one answer after another, as the real engine does from its own threads.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ManageLiteAV
{
    public class ITRTCCloud
    {
        private static readonly Lazy<ITRTCCloud> shareInstance = new Lazy<ITRTCCloud>(() => new ITRTCCloud());

        /// <summary>Time the stand-in takes to "reach" the room before it reports entry.</summary>
        private const int EnterRoomDelayMs = 100;

        private readonly object gate = new object();
        private readonly List<ITRTCCloudCallback> callbacks = new List<ITRTCCloudCallback>();
        private readonly TXDeviceManager deviceManager = new TXDeviceManager();
        private Task pending = Task.CompletedTask;
        private TRTCParams roomParams;
        private bool isScreenCapturing;

        private ITRTCCloud() { }

        public static ITRTCCloud getTRTCShareInstance() => shareInstance.Value;

        public void addCallback(ITRTCCloudCallback callback)
        {
            lock (gate) if (!callbacks.Contains(callback)) callbacks.Add(callback);
        }

        public void removeCallback(ITRTCCloudCallback callback)
        {
            lock (gate) callbacks.Remove(callback);
        }

        /// <summary>The stand-in writes no SDK log.</summary>
        public void setLogCallback(ITRTCLogCallback callback) { }

        /// <summary>
        /// Enters the room when the parameters name an application, a room, a user and a signature;
        /// answers onEnterRoom(elapsed ms) later, or onError(ERR_ROOM_ENTER_FAIL) when one is missing.
        /// </summary>
        public void enterRoom(ref TRTCParams @params, TRTCAppScene scene)
        {
            var p = @params;
            var watch = Stopwatch.StartNew();
            if (p == null || p.sdkAppId == 0 || p.roomId == 0 || string.IsNullOrEmpty(p.userId) || string.IsNullOrEmpty(p.userSig))
            {
                Post(cb => cb.onError(TXLiteAVError.ERR_ROOM_ENTER_FAIL, "enterRoom: sdkAppId, roomId, userId and userSig are required", IntPtr.Zero), EnterRoomDelayMs);
                return;
            }
            lock (gate) roomParams = p;
            Post(cb => cb.onEnterRoom((int)Math.Max(1, watch.ElapsedMilliseconds)), EnterRoomDelayMs);
        }

        /// <summary>Leaves the room, if in one, and answers onExitRoom(0) to the callbacks still registered.</summary>
        public void exitRoom()
        {
            lock (gate)
            {
                if (roomParams == null) return;
                roomParams = null;
            }
            Post(cb => cb.onExitRoom(0));
        }

        public ITXDeviceManager getDeviceManager() => deviceManager;

        // Capture, encoding, playback and muting have nothing to act on here.
        public void setVideoEncoderParam(ref TRTCVideoEncParam @params) { }
        public void enableAudioVolumeEvaluation(uint interval) { }
        public void startLocalPreview(IntPtr rendView) => Post(cb => cb.onCameraDidReady());
        public void stopLocalPreview() { }
        public void startLocalAudio(TRTCAudioQuality quality) => Post(cb => cb.onMicDidReady());
        public void stopLocalAudio() { }
        public void muteLocalAudio(bool mute) { }
        public void muteLocalVideo(bool mute) { }
        public void muteAllRemoteAudio(bool mute) { }
        public void startRemoteView(string userId, TRTCVideoStreamType streamType, IntPtr rendView) { }
        public void stopRemoteView(string userId, TRTCVideoStreamType streamType) { }
        public void stopAllRemoteView() { }
        public void startSystemAudioLoopback(string deviceName) { }
        public void stopSystemAudioLoopback() { }
        public void setSubStreamMixVolume(uint volume) { }
        public void addExcludedShareWindow(IntPtr window) { }

        /// <summary>The one screen of this machine; no windows are listed.</summary>
        public ITRTCScreenCaptureSourceList getScreenCaptureSources(ref SIZE thumbSize, ref SIZE iconSize)
        {
            return new ScreenCaptureSourceList(new[]
            {
                new TRTCScreenCaptureSourceInfo { type = TRTCScreenCaptureSourceType.TRTCScreenCaptureSourceTypeScreen, sourceId = new IntPtr(1), sourceName = "Stand-in screen" },
            });
        }

        public void selectScreenCaptureTarget(ref TRTCScreenCaptureSourceInfo source, ref RECT captureRect, ref TRTCScreenCaptureProperty property) { }

        /// <summary>Starts sharing and answers onScreenCaptureStarted.</summary>
        public void startScreenCapture(IntPtr rendView, TRTCVideoStreamType streamType, TRTCVideoEncParam encParam)
        {
            lock (gate) isScreenCapturing = true;
            Post(cb => cb.onScreenCaptureStarted());
        }

        public void stopScreenCapture()
        {
            lock (gate)
            {
                if (!isScreenCapturing) return;
                isScreenCapturing = false;
            }
            Post(cb => cb.onScreenCaptureStoped(0));
        }

        // Receivers of decoded frames: no frames are produced, so there is nothing to hand them.
        public int setLocalVideoRenderCallback(TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback) => 0;
        public int setRemoteVideoRenderCallback(string userId, TRTCVideoPixelFormat pixelFormat, TRTCVideoBufferType bufferType, ITRTCVideoRenderCallback callback) => 0;

        /// <summary>Queues an answer to every callback registered when it is delivered, after the pending ones.</summary>
        private void Post(Action<ITRTCCloudCallback> answer, int delayMs = 0)
        {
            lock (gate)
            {
                pending = pending.ContinueWith(async _ =>
                {
                    if (delayMs > 0) await Task.Delay(delayMs);
                    ITRTCCloudCallback[] targets;
                    lock (gate) targets = callbacks.ToArray();
                    foreach (var cb in targets) answer(cb);
                }, TaskScheduler.Default).Unwrap();
            }
        }
    }
}
