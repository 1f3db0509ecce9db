/*
 * Shares one video view and one drawing surface per user and stream type among any number of
 * views, counting joins under a single lock. Join creates or reuses a TrtcRenderMember, and on the
 * first join starts the video and hooks its frame callback. Leave counts down and, at zero, stops
 * the video, removes the member, unhooks the callback and disposes the surface, while LeaveAll
 * does this at once whatever the count. Each frame lands in DrawFrame, which sets up the surface
 * again when the frame size changes, raises ImageChanged with the new image, and renders the
 * pixels on the UI thread.
 */
using System;
using System.Windows.Media;
using NLog;
using Renderer.Core;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;
using ManageLiteAV;
using System.Windows;
using Caliburn.Micro;
using ObvoDex.Extensions;

namespace TalviRix.Client.Accessors
{
    public class TrtcRenderCenter
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private readonly TrtcAccessor trtcAccessor;
        /// <summary>
        /// Serializes Join, Leave, LeaveAll and GetImage so that a count change and the start or
        /// stop it triggers happen as one step, which the concurrent dictionary alone would not
        /// keep together.
        /// </summary>
        private readonly object join_leave_locker = new object();
        /// <summary>
        /// Maps the joined key to its shared member; entries leave only through Leave at zero,
        /// LeaveAll or ClearCounter.
        /// </summary>
        private readonly ConcurrentDictionary<string, TrtcRenderMember> counter = new ConcurrentDictionary<string, TrtcRenderMember>();

        public event Action<object, ImageChangedArgs> ImageChanged;

        public TrtcRenderCenter(TrtcAccessor trtcAccessor)
        {
            this.trtcAccessor = trtcAccessor;
        }

        /// <summary>
        /// Passed to each member as its callback, so a member's surface change reaches ImageChanged
        /// subscribers with this center as sender.
        /// </summary>
        protected virtual void OnImageChanged(string userId, TRTCVideoStreamType type, ImageSource image)
        {
            ImageChanged?.Invoke(this, new ImageChangedArgs(userId, type, image));
        }

        /// <summary>
        /// 加入组件渲染
        /// </summary>
        public void Join(string userId, TRTCVideoStreamType type, bool isLocal = false)
        {
            lock (join_leave_locker)
            {
                var key = userId + type.ToString();

                // The key joins the user id and the stream type name, so each user's main and sub
                // streams are counted and drawn separately; GetOrAdd shares one member between
                // every view of the same key and builds one only when the key has none.
                var member = counter.GetOrAdd(key, _ => new TrtcRenderMember(OnImageChanged));
                member.Count++; // 计数器++

                Trace.TraceInformation($"TrtcRenderCenter.Join() key = {key}, count = {member.Count}");

                // Example: two views join the same key, so the count goes to 1 and then 2, and
                // only the first call starts the video and hooks DrawFrame.
                if (member.Count == 1) // 如果第一次开始，做一些必要的操作
                {
                    // 开启渲染
                    member.VideoHost.StartVideo(userId, type, trtcAccessor.Trtc, isLocal);
                    member.StartDraw();
                }
            }
        }

        public void Leave(string userId, TRTCVideoStreamType type)
        {
            lock (join_leave_locker)
            {
                var key = userId + type.ToString();

                if (counter.TryGetValue(key, out TrtcRenderMember member))
                {
                    member.Count--; // 计数器--
                    Trace.TraceInformation($"TrtcRenderCenter.Leave() key = {key}, count = {member.Count}");

                    // After two Joins, two Leave calls bring the count to 1 and then 0; only the
                    // second stops the video and frees the member, so the remaining view keeps
                    // drawing after the first one leaves.
                    if (member.Count.IsZero()) // 如果计数器归0，做一些必要的操作
                    {
                        member.VideoHost.StopVideo(userId, type, trtcAccessor.Trtc);
                        if (counter.TryRemove(key, out member))
                        {
                            // Clearing the frame callback means later frames from this view no
                            // longer reach DrawFrame once the surface is disposed.
                            member.VideoHost.OnRenderVideoFrameAction = null;
                            member.ImageSource?.Dispose();
                            member.Count = 0; // 计数器归0
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Leave, drops the key however many views joined it, stopping the video and freeing
        /// the member in one call.
        /// </summary>
        public void LeaveAll(string userId, TRTCVideoStreamType streamType)
        {
            lock (join_leave_locker)
            {
                var key = userId + streamType.ToString();

                if (counter.TryGetValue(key, out TrtcRenderMember member))
                {
                    member.VideoHost.StopVideo(userId, streamType, trtcAccessor.Trtc);
                    if (counter.TryRemove(key, out member))
                    {
                        member.VideoHost.OnRenderVideoFrameAction = null;
                        member.ImageSource?.Dispose();
                        member.Count = 0; // 计数器归0
                    }

                    Trace.TraceInformation($"TrtcRenderCenter.LeaveAll() key = {key}, count = {member.Count}");
                }
            }
        }

        /// <summary>
        /// Empties the map without stopping any video or unhooking callbacks, so Leave and GetImage
        /// no longer find those members.
        /// </summary>
        public void ClearCounter()
        {
            counter.Clear();
        }

        /// <summary>
        /// 获取某个组件的图像对象
        /// </summary>
        public ImageSource GetImage(string userId, TRTCVideoStreamType type)
        {
            lock (join_leave_locker)
            {
                var key = userId + type.ToString();

                if (counter.TryGetValue(key, out TrtcRenderMember member))
                {
                    // Returns the surface's current image for a joined key; a key with no member
                    // gives null.
                    return member.ImageSource.ImageSource;
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Holds one shared view, its drawing surface and the join count for a single key; the center
    /// changes Count under its lock.
    /// </summary>
    public class TrtcRenderMember
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private Delegate onImageSourceChangedDelegate; // untyped, so the class loads where ImageSource (WPF) cannot
        /// <summary>
        /// Last frame size used to set up the surface; Empty forces setup on the next frame.
        /// </summary>
        private Size frameSize = Size.Empty;

        public TrtcRenderMember(Action<string, TRTCVideoStreamType, ImageSource> onImageSourceChangedDelegate)
        {
            this.onImageSourceChangedDelegate = onImageSourceChangedDelegate;
            VideoHost = new RENRILIO.Widgets.TXLiteAVVideoView();
            ImageSource = new D3DImageSource();
        }

        public int Count { get; set; }
        public RENRILIO.Widgets.TXLiteAVVideoView VideoHost { get; set; }
        public D3DImageSource ImageSource { get; }

        #region Method

        /// <summary>
        /// 开始绘制
        /// </summary>
        public void StartDraw()
        {
            VideoHost.OnRenderVideoFrameAction = DrawFrame;
        }

        #endregion Method

        private void DrawFrame(string userId, TRTCVideoStreamType streamType, TRTCVideoFrame frame)
        {
            IntPtr buffer = frame.data.ToIntPtr();
            try
            {
                int w = (int)frame.width, h = (int)frame.height;
                // Example: a first 640x360 frame sets up the surface and raises the change;
                // further 640x360 frames only render; a switch to 1280x720 sets up again and
                // raises the change with the new image.
                if (this.frameSize.IsEmpty || this.frameSize.IsDifferentWith(w, h))
                {
                    this.frameSize = new Size(w, h);
                    this.ImageSource.SetupSurface(w, h, FrameFormat.ARGB);
                    Trace.WriteLine("初始化");
                    (this.onImageSourceChangedDelegate as Action<string, TRTCVideoStreamType, ImageSource>)?.Invoke(userId, streamType, this.ImageSource.ImageSource);
                }

                // Rendering goes through the UI thread because the surface's image is a WPF
                // object, while frames arrive on the callback's thread.
                Execute.OnUIThread(() =>
                {
                    this.ImageSource.Render(buffer);
                });
            }
            catch (Exception err)
            {
                logger.Error("TrtcRenderMember中DrawFrame方法错误:" + err);
                // Resetting the size makes the next frame redo the surface setup and notification,
                // so drawing can recover after a failed setup or render.
                this.frameSize = System.Windows.Size.Empty;
            }
            finally
            {
                // The pointer taken from frame.data is released here whether the frame drew or
                // failed.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }

    /// <summary>
    /// Tells subscribers which user and stream a newly set up image belongs to, so they can bind it
    /// to the right view.
    /// </summary>
    public class ImageChangedArgs : EventArgs
    {
        public ImageChangedArgs(string userId, TRTCVideoStreamType streamType, ImageSource imageSource)
        {
            UserId = userId;
            StreamType = streamType;
            ImageSource = imageSource;
        }

        public string UserId { get; set; }
        public TRTCVideoStreamType StreamType { get; set; }
        public ImageSource ImageSource { get; set; }
    }
}
