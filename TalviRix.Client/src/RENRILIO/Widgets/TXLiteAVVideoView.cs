using System;
using System.Collections.Generic;
using System.Linq;
using ManageLiteAV;

namespace RENRILIO.Widgets
{
    /// <summary>
    /// Video host for one user's stream: registers with the engine for that stream's frames and hands
    /// each frame to OnRenderVideoFrameAction, which draws it. Several hosts may show the same stream;
    /// the engine takes one frame receiver per user, which passes each frame on to all of them.
    /// </summary>
    public class TXLiteAVVideoView
    {
        private const TRTCVideoPixelFormat PixelFormat = TRTCVideoPixelFormat.TRTCVideoPixelFormat_BGRA32;
        private const TRTCVideoBufferType BufferType = TRTCVideoBufferType.TRTCVideoBufferType_Buffer;

        /// <summary>Every host registered with an engine.</summary>
        private static readonly List<TXLiteAVVideoView> views = new List<TXLiteAVVideoView>();
        private static readonly FrameRouter localRouter = new FrameRouter(true);
        private static readonly FrameRouter remoteRouter = new FrameRouter(false);

        private string userId;
        private TRTCVideoStreamType streamType;
        private bool local;
        private ITRTCCloud engine;

        public int Width { get; set; }

        public int Height { get; set; }

        public TRTCVideoFillMode RenderMode { get; private set; } = TRTCVideoFillMode.TRTCVideoFillMode_Fit;

        /// <summary>Called with (user id the host was registered for, stream type, frame) for each frame.</summary>
        public Action<string, TRTCVideoStreamType, TRTCVideoFrame> OnRenderVideoFrameAction { get; set; }

        /// <summary>
        /// Registers this host for the frames of userId's stream (the local preview when local),
        /// replacing what it showed before.
        /// </summary>
        public bool RegEngine(string userId, TRTCVideoStreamType type, ITRTCCloud engine, bool local = false)
        {
            if (engine == null) return false;
            lock (views)
            {
                if (this.engine != null) RemoveEngine(this.engine);
                this.userId = userId ?? "";
                this.streamType = type;
                this.local = local;
                this.engine = engine;
                views.Add(this);
                var ret = local
                    ? engine.setLocalVideoRenderCallback(PixelFormat, BufferType, localRouter)
                    : engine.setRemoteVideoRenderCallback(this.userId, PixelFormat, BufferType, remoteRouter);
                return ret == 0;
            }
        }

        /// <summary>
        /// Unregisters this host; the engine drops the frame receiver when no other host shows that
        /// user's video.
        /// </summary>
        public void RemoveEngine(ITRTCCloud engine)
        {
            lock (views)
            {
                if (engine == null || this.engine != engine || !views.Remove(this)) return;
                this.engine = null;
                if (local)
                {
                    if (!views.Any(v => v.local && v.engine == engine))
                        engine.setLocalVideoRenderCallback(PixelFormat, BufferType, null);
                }
                else if (!views.Any(v => !v.local && v.userId == userId && v.engine == engine))
                {
                    engine.setRemoteVideoRenderCallback(userId, PixelFormat, BufferType, null);
                }
            }
        }

        /// <summary>Unregisters every host, e.g. when the room is left.</summary>
        public static void RemoveAllRegEngine()
        {
            lock (views)
            {
                foreach (var view in views.ToArray()) view.RemoveEngine(view.engine);
            }
        }

        public void SetRenderMode(TRTCVideoFillMode mode)
        {
            RenderMode = mode;
        }

        /// <summary>Shows the stream: registers for its frames and, for a remote user, starts pulling it.</summary>
        public bool StartVideo(string userId, TRTCVideoStreamType type, ITRTCCloud engine, bool local)
        {
            if (!RegEngine(userId, type, engine, local)) return false;
            if (!local) engine.startRemoteView(userId, type, IntPtr.Zero);
            return true;
        }

        /// <summary>Stops showing the stream; a remote stream is no longer pulled once no host shows it.</summary>
        public void StopVideo(string userId, TRTCVideoStreamType type, ITRTCCloud engine)
        {
            if (engine == null) return;
            lock (views)
            {
                RemoveEngine(engine);
                if (!local && !views.Any(v => !v.local && v.userId == userId && v.streamType == type && v.engine == engine))
                    engine.stopRemoteView(userId, type);
            }
        }

        /// <summary>The engine's frame receiver: passes each frame to the hosts showing that stream.</summary>
        private class FrameRouter : ITRTCVideoRenderCallback
        {
            private readonly bool local;

            public FrameRouter(bool local)
            {
                this.local = local;
            }

            public void onRenderVideoFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
            {
                TXLiteAVVideoView[] targets;
                lock (views)
                {
                    targets = views.Where(v => v.local == local && v.streamType == streamType && (local || v.userId == userId)).ToArray();
                }
                foreach (var view in targets) view.OnRenderVideoFrameAction?.Invoke(view.userId, streamType, frame);
            }
        }
    }
}
