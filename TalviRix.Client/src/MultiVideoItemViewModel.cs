/*
 * View model for one meeting member's video tile, holding the member record, mic, camera and
 * screen-share flags, volume, stream type and the TXLiteAVVideoView that draws the picture.
 * UpdateCameraView is the entry point: turning the camera on creates a fresh 1280x720 video view
 * and starts the stream into it, and turning it off stops the stream and drops the view.
 * UninitVideo tears a tile down. For the local tile it switches the devices off through the
 * accessor, and for other tiles it stops the remote view. ViewLoadedTask completes once the XAML
 * view has loaded and is reset when the tile is closed.
 */
using TalviRix.Client.Accessors;
using TalviRix.Framework;
using RENRILIO.Widgets;
using MeldaVex.DapperFramework.Entity;
using ManageLiteAV;
using NLog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using TImSdk;

namespace TalviRix.Client
{
    public class MultiVideoItemViewModel : global::Caliburn.Micro.Screen, IVideoItemView
    {

        readonly TrtcAccessor trtcAccessor;

        public MultiVideoItemViewModel(TrtcAccessor trtcAccessor)
        {
            this.trtcAccessor = trtcAccessor;
        }

        /// <summary>
        /// Each instance gets a new GUID string, so two tiles for the same member still have
        /// different keys.
        /// </summary>
        public virtual string Key { get; } = Guid.NewGuid().ToString();


        TalviRix_MeetingMembersInfo member;
        public TalviRix_MeetingMembersInfo Member
        {
            get { return member; }
            // Only settable inside the assembly; changing it also raises change notices for
            // DisplayName and UserId, which are both read from Member.
            internal set
            {
                if (Equals(member, value))
                    return;
                member = value;
                NotifyOfPropertyChange(nameof(DisplayName));
                NotifyOfPropertyChange(nameof(UserId));
                NotifyOfPropertyChange(nameof(Member));
            }
        }

        public override string DisplayName { get => Member?.meetName; set { Member.meetName = value; NotifyOfPropertyChange(); } }
        public string UserId => Member?.MeetMembersId;
        bool isLocal;
        public bool IsLocal
        {
            get { return isLocal; }
            set
            {
                if (isLocal == value) return;
                isLocal = value;
                NotifyOfPropertyChange(nameof(IsLocal));
            }
        }

        bool isAssistant;
        public bool IsAssistant
        {
            get { return isAssistant; }
            set
            {
                if (isAssistant == value) return;
                isAssistant = value;
                NotifyOfPropertyChange(nameof(IsAssistant));
            }
        }

        /// <summary>
        /// Starts at -1, the same value Array.IndexOf returns for a member who is not in the
        /// ordered list.
        /// </summary>
        int index = -1;
        public int Index
        {
            get { return index; }
            set
            {
                if (index == value)
                    return;
                index = value;
                NotifyOfPropertyChange(nameof(Index));
            }
        }

        bool isCameraOn;
        public bool IsCameraOn
        {
            get { return isCameraOn; }
            set
            {
                if (isCameraOn == value) return;
                isCameraOn = value;
                NotifyOfPropertyChange(nameof(IsCameraOn));
            }
        }

        bool isMicOn;
        public bool IsMicOn
        {
            get { return isMicOn; }
            set
            {
                if (isMicOn == value) return;
                isMicOn = value;
                NotifyOfPropertyChange(nameof(IsMicOn));
            }
        }

        bool isShareScreenOn;
        public bool IsShareScreenOn
        {
            get { return isShareScreenOn; }
            set
            {
                if (isShareScreenOn == value) return;
                isShareScreenOn = value;
                NotifyOfPropertyChange(nameof(IsShareScreenOn));
            }
        }

        double volume;
        public double Volume//音量
        {
            get { return volume; }
            set
            {
                if (volume == value) return;
                volume = value;
                NotifyOfPropertyChange(nameof(Volume));
            }
        }

        TRTCVideoStreamType videoStreamType = TRTCVideoStreamType.TRTCVideoStreamTypeBig;
        public TRTCVideoStreamType VideoStreamType
        {
            get { return videoStreamType; }
            set
            {
                if (videoStreamType == value) return;
                videoStreamType = value;
                NotifyOfPropertyChange(nameof(VideoStreamType));
            }
        }

        /// <summary>
        /// Completed with the loaded view in OnViewLoaded. When the tile is closed it is cancelled
        /// and replaced with a new pending source, so code awaiting the earlier task sees it
        /// cancelled.
        /// </summary>
        TaskCompletionSource<object> viewLoadedTaskCompletionSource = new TaskCompletionSource<object>();
        public Task ViewLoadedTask => viewLoadedTaskCompletionSource.Task;


        TXLiteAVVideoView videoHost;
        public TXLiteAVVideoView VideoHost
        {
            get { return videoHost; }
            set
            {
                if (Equals(videoHost, value))
                    return;
                videoHost = value;
                NotifyOfPropertyChange(nameof(VideoHost));
            }
        }

        /// <summary>
        /// Each call builds a new 1280x720 view, assigns it to VideoHost (raising a change notice
        /// the view can bind to) and starts the stream through trtcAccessor.Trtc.
        /// </summary>
        public void AddCustomVideoView(string userId, ITRTCCloud mTRTCCloud, TRTCVideoStreamType streamType, bool local)
        {
            Console.WriteLine($"用户{userId}开始渲染");
            Debug.WriteLine($"用户{userId}开始渲染");

            VideoHost = new TXLiteAVVideoView()
            {
                Width = 1280,
                Height = 720,
            };

            VideoHost.StartVideo(userId, streamType, trtcAccessor.Trtc, local);
        }

        public void RemoveCustomVideoView(string userId, ITRTCCloud mTRTCCloud)
        {
            Debug.WriteLine($"用户{userId}停止渲染");
            Console.WriteLine($"用户{userId}停止渲染");

            // Stops the stream using the member's id and the current VideoStreamType, then clears
            // VideoHost; when no view exists, only the clear happens.
            VideoHost?.StopVideo(Member.MeetMembersId, VideoStreamType, trtcAccessor.Trtc);
            VideoHost = null;
        }

        static readonly ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        internal void UpdateCameraView(bool onOff, ITRTCCloud tRTCCloud)
        {
            try
            {
                // The local tile passes an empty id together with local = true; remote tiles pass
                // their member id.
                var userId = IsLocal ? "" : Member.MeetMembersId;
                Trace.TraceInformation($"{IsLocal}, {userId}, state = {onOff}");

                if (onOff) AddCustomVideoView(userId, tRTCCloud, VideoStreamType, IsLocal);
                else RemoveCustomVideoView(userId, tRTCCloud);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown to the caller.
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Each switch-off is guarded by this tile's own flag, so a device that is already off is
        /// left alone.
        /// </summary>
        internal void OffCameraMicShare()
        {
            if (IsCameraOn)
            {
                trtcAccessor.TurnCamera(false, false);
            }
            if (IsMicOn)
            {
                trtcAccessor.TurnMic(false, false);
            }
            if (IsShareScreenOn)
            {
                trtcAccessor.TurnShareScreenOff();
            }
        }


        /// <summary>
        /// A local tile turns its own devices off. A remote tile stops the big-stream remote view,
        /// drops its video view and clears the camera and mic flags, leaving screen share and
        /// volume unchanged.
        /// </summary>
        public void UninitVideo()
        {
            if (IsLocal)
            {
                OffCameraMicShare();
            }
            else
            {
                var tRTCCloud = trtcAccessor.Trtc;
                tRTCCloud.stopRemoteView(Member.MeetMembersId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                RemoveCustomVideoView(Member.MeetMembersId, tRTCCloud);

                IsCameraOn = false;
                IsMicOn = false;

            }
        }


        protected override void OnViewLoaded(object view)
        {
            try
            {
                base.OnViewLoaded(view);
                // SetResult throws if the source is already completed, for example on a second
                // load of the same view; the catch logs that instead of rethrowing.
                viewLoadedTaskCompletionSource.SetResult(view);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "MultiVideoItemViewModel OnViewLoaded");
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // Teardown happens only when the tile is closed and GlobalVars.CanUninitVideo is true.
            // A plain deactivate (close = false), as used when tiles move between conductors,
            // keeps the video running.
            if (close && GlobalVars.CanUninitVideo)
            {
                // The pending load task is cancelled and replaced, so a later load can complete a
                // fresh one.
                viewLoadedTaskCompletionSource?.TrySetCanceled();
                viewLoadedTaskCompletionSource = new TaskCompletionSource<object>();

                VideoHost?.StopVideo(Member.MeetMembersId, VideoStreamType, trtcAccessor.Trtc);
            }
            base.OnDeactivate(close);
        }
    }
}
