/*
 * Wraps the TRTC SDK's shared cloud instance for one client, entering and leaving rooms, switching
 * local camera, microphone and screen or window sharing, and turning SDK callbacks into .NET
 * events. Config must run before EnterRoomAsync, which registers this object as the SDK callback,
 * enters the room and returns a task that onEnterRoom or onError completes. Local switches and
 * remote availability callbacks both go through OnStateChanged, and member join or leave goes
 * through OnUserEnterLeaveRoom. Both keep the shared member dictionary current and await their
 * async handlers one at a time under a single semaphore. ExitRoom stops capture, unregisters the
 * callbacks and leaves the room.
 */
using ManageLiteAV;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Concurrent;
using RENRILIO.Widgets;
using Renderer.Core;
using MeldaVex.DapperFramework.Entity;
using NLog;
using System.Windows.Threading;
using RENRILIO.Widgets.Helper;

namespace TalviRix.Client.Accessors
{
    #region 附属类

    /// <summary>
    /// Carries one remote user's network quality entry, as picked by onNetworkQuality.
    /// </summary>
    public class NetworkQualityArgs : EventArgs
    {
        public NetworkQualityArgs(TRTCQualityInfo info)
        {
            Info = info;
        }
        public TRTCQualityInfo Info { get; }
    }

    /// <summary>
    /// Describes one change of camera, microphone or screen-share state for a local or remote user;
    /// remote changes use the user id as StreamId, local changes pass an empty string.
    /// </summary>
    public class TrtcStateChangedArgs : EventArgs
    {
        public string UserId { get; }
        public string StreamId { get; }
        public TrtcOperateType Operate { get; }
        /// <summary>
        /// Maps the operation to the stream it affects: Camera gives the big stream, ShareScreen
        /// the sub stream, and any other operation, such as Mic, gives null.
        /// </summary>
        public TRTCVideoStreamType? StreamType =>
                Operate switch { TrtcOperateType.Camera => TRTCVideoStreamType.TRTCVideoStreamTypeBig,
                                      TrtcOperateType.ShareScreen => TRTCVideoStreamType.TRTCVideoStreamTypeSub,
                                      _ => null };
        public bool State { get; }
        public bool IsLocal { get; }
        public ITRTCCloud TRTCCloud { get; }
        /// <summary>
        /// The accessor's own live dictionary, not a snapshot, so handlers see later joins and
        /// leaves.
        /// </summary>
        public ConcurrentDictionary<string, MeetMemberViewModel> MeetMembers { get; }

        /// <summary>
        /// Always the empty string, matching the stream id the accessor passes for local state
        /// changes.
        /// </summary>
        public string LocalStreamId => "";

        public TrtcStateChangedArgs(string userId, string streamId, TrtcOperateType operate, bool state,
            bool isLocal, ITRTCCloud tRTCCloud, ConcurrentDictionary<string, MeetMemberViewModel> meetMembers)
        {
            UserId = userId;
            StreamId = streamId;
            Operate = operate;
            State = state;
            IsLocal = isLocal;
            TRTCCloud = tRTCCloud;
            MeetMembers = meetMembers;
        }

    }

    /// <summary>
    /// Reports a user entering (State true) or leaving (State false) the room, with the member
    /// dictionary already updated for that change.
    /// </summary>
    public class TrtcUserEnterLeaveRoomArgs : EventArgs
    {
        public bool IsLocal { get; }
        public bool State { get; }
        public string UserId { get; }
        /// <summary>
        /// Zero on enter; on leave it is the reason code passed by the SDK's exit or remote leave
        /// callback.
        /// </summary>
        public int LeaveReason { get; }
        public IReadOnlyDictionary<string, MeetMemberViewModel> MeetMembers { get; }
        public TrtcUserEnterLeaveRoomArgs(bool isLocal, bool enterLeave, string userId, int leaveReason, IReadOnlyDictionary<string, MeetMemberViewModel> meetMembers)
        {
            IsLocal = isLocal;
            State = enterLeave;
            UserId = userId;
            LeaveReason = leaveReason;
            MeetMembers = meetMembers;
        }
    }

    #endregion

    /// <summary>
    /// Serves as both the SDK's event callback and its log callback; the many empty methods exist
    /// only to satisfy those interfaces.
    /// </summary>
    public class TrtcAccessor :IDisposable, ITRTCCloudCallback, ITRTCLogCallback
    {
        #region 成员私有

        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private string trtcUserSign;
        private uint appId;
        /// <summary>
        /// Set by onEnterRoom and cleared on exit; ExitRoom calls the SDK's exitRoom only while it
        /// is true.
        /// </summary>
        bool mIsEnterSuccess = false;
        private string mUserId;
        private uint mRoomId;
        string mCurCameraDevice=null;
        string mCurMicDevice=null;
        string mCurSpeakerDevice=null;
        /// <summary>
        /// Replaced by each EnterRoomAsync call and completed by onEnterRoom with the enter result,
        /// or faulted by onError.
        /// </summary>
        TaskCompletionSource<bool> enterTaskCompletionSource;
        /// <summary>
        /// Keyed by user id; filled and emptied only in OnUserEnterLeaveRoom and cleared at each
        /// enter and exit.
        /// </summary>
        readonly ConcurrentDictionary<string, MeetMemberViewModel> meetMembers = new ConcurrentDictionary<string, MeetMemberViewModel>();
        /// <summary>
        /// Lets one StateChanged or UserEnterLeaveRoom dispatch run at a time, so member updates
        /// and their handlers never interleave.
        /// </summary>
        readonly SemaphoreSlim trtcLocker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// One instance reused for every device change, so a handler that keeps the reference sees
        /// it overwritten by the next change.
        /// </summary>
        readonly TRTVedioSetting tRTVedioSetting = new TRTVedioSetting();

        #endregion

        #region 公共属性

        public RENRILIO.Widgets.TXLiteAV.TRTCVideoConfig VideoConfig { get; set; } = new RENRILIO.Widgets.TXLiteAV.TRTCVideoConfig();

        public RENRILIO.Widgets.TXLiteAV.Internal.TRTCAudioConfig AudioConfig { get; set; } = new RENRILIO.Widgets.TXLiteAV.Internal.TRTCAudioConfig();

        #endregion
        #region 事件

        /// <summary>
        /// Handlers are awaited inside the semaphore, so a slow handler delays every later state
        /// and membership event.
        /// </summary>
        public event Func<object, TrtcStateChangedArgs, Task> StateChanged;
        public event Func<object, TrtcUserEnterLeaveRoomArgs, Task> UserEnterLeaveRoom;
        /// <summary>
        /// Raised synchronously on whatever thread the SDK uses for the matching callback.
        /// </summary>
        public event EventHandler<NetworkQualityArgs> RemoteNetworkQuality;
        public event EventHandler<TRTCVolumeInfo[]> UserVoiceVolume;
        /// <summary>
        /// 喜获本机麦克风音量反馈
        /// 0到100
        /// </summary>
        public event EventHandler<uint> TestVoiceVolume;
        public event EventHandler<uint> TestSpeakerVolume;
        public event EventHandler<TRTVedioSetting> DeviceChanged;
        public event Action KickedOffline;

        #endregion

        #region 公共接口属性

        /// <summary>
        /// Obtained from getTRTCShareInstance, the SDK's shared instance; Dispose sets it to null.
        /// </summary>
        public ITRTCCloud Trtc { get; private set; }

        public TrtcRenderCenter RenderCenter { get; }



        /// <summary>
        /// Read-only view of the same dictionary the events hand to their handlers.
        /// </summary>
        public IReadOnlyDictionary<string, MeetMemberViewModel> MeetMembers => meetMembers;



        public bool IsCameraOn { get; private set; }

        public bool IsMicOn { get; private set; }

        public bool IsShareScreenOn { get; private set; }

        /// <summary>
        /// Written both by local sharing and by remote sub-stream callbacks, so it holds whichever
        /// of them happened last, or null after sharing stops.
        /// </summary>
        public string SubStreamUserId { get; private set; }

        #endregion
        public TrtcAccessor()
        {
     
            Trtc = ITRTCCloud.getTRTCShareInstance();
            // The render center is given this accessor; ExitRoom clears its counters.
            RenderCenter = new TrtcRenderCenter(this);

        }

        /// <summary>
        /// Tears down local capture and remote views, then unregisters both callbacks so no SDK
        /// events reach this object afterwards.
        /// </summary>
        void Uninit()
        {
            //停止本地视频采集及预览
            Trtc.stopAllRemoteView();
            Trtc.stopLocalPreview();
            //移除本地视频渲染视图
            TXLiteAVVideoView.RemoveAllRegEngine();


            //停止本地音频采集和上行
            Trtc.stopLocalAudio();
            // The local flags follow what was stopped, so the next room turns them on anew.
            IsCameraOn = false;
            IsMicOn = false;
            IsShareScreenOn = false;
            SubStreamUserId = null;

            // Mutes local audio and video publishing as well, after the capture stops above.
            Trtc.muteLocalAudio(true);
            Trtc.muteLocalVideo(true);

            Trtc.removeCallback(this);
            Trtc.setLogCallback(null);
        }

        /// <summary>
        /// 初始化实时通信功能并进入房间
        /// </summary>
        void InitAndEnter(string trtcUserSign, uint sdkAppId, uint roomId, string userId, CustomMembers customMembers)
        {

            var trtcParams = new TRTCParams();
            var trtc = this.Trtc;

            //设置TRTC回调
            trtc.addCallback(this);
            //设置log回调
            trtc.setLogCallback(this);

            trtcParams.sdkAppId = sdkAppId;
            trtcParams.roomId = roomId;
            trtcParams.userId = userId;
            trtcParams.userSig = trtcUserSign;
            trtcParams.privateMapKey = "";
            trtcParams.businessInfo = "";
            // Joins as an anchor in the live scene, so this user may publish audio and video.
            trtcParams.role = TRTCRoleType.TRTCRoleAnchor;



            trtc.enterRoom(ref trtcParams, TRTCAppScene.TRTCAppSceneLIVE);


            //配置视频编码参数

            TRTCVideoEncParam encParam = new TRTCVideoEncParam();
            // The encoder targets 1280x720 landscape at 15 fps and 1200 kbps, and enableAdjustRes
            // lets the resolution be adjusted from that target.
            encParam.enableAdjustRes = true;
            encParam.resMode = TRTCVideoResolutionMode.TRTCVideoResolutionModeLandscape;
            encParam.videoBitrate = 1200;
            encParam.videoFps = 15;
            encParam.videoResolution = TRTCVideoResolution.TRTCVideoResolution_1280_720;
            trtc.setVideoEncoderParam(ref encParam);

        }

        #region StateEvent

        /// <summary>
        /// Fire-and-forget: callers do not await it, so state is dispatched after the caller
        /// returns, in the order the semaphore is granted.
        /// </summary>
        protected virtual async void OnStateChanged(string userId, string streamId, TrtcOperateType operate, bool state, bool isLocal)
        {
            await trtcLocker.WaitAsync();
            var handler = StateChanged;
            try
            {
                // With no subscriber the method returns before touching the member, so the
                // member's state is only updated while a handler exists.
                if (handler is null) return;
                // Members not in the dictionary, such as a user whose enter callback has not been
                // handled yet, get no state update, but the event is still raised.
                if (meetMembers.TryGetValue(userId, out var member))
                {
                    member.SetOpetateState(operate, state);
                }
                var args = new TrtcStateChangedArgs(userId,streamId, operate, state,isLocal, Trtc, meetMembers);
                await handler.InvokeAsync(this, args);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                trtcLocker.Release();
            }
        }
        /// <summary>
        /// Adds the member on enter and removes it on leave before calling handlers, so handlers
        /// see the dictionary after the change.
        /// </summary>
        protected virtual async void OnUserEnterLeaveRoom(bool isLocal, bool enterLeave, string userId, int leaveReason = 0)
        {
            await trtcLocker.WaitAsync();
            var handler = UserEnterLeaveRoom;
            try
            {
                if (handler is null) return;
                if (enterLeave)
                {
                    var member = new MeetMemberViewModel()
                    {
                        Id = userId,
                    };
                    
                    // TryAdd keeps an existing entry, so a duplicate enter for the same id does
                    // not reset that member's state.
                    meetMembers.TryAdd(userId, member);
                }
                else
                {
                    // Removing an id that is not present is ignored, and the leave event is still
                    // raised.
                    meetMembers.TryRemove(userId, out var _);
                }
                var args = new TrtcUserEnterLeaveRoomArgs(isLocal, enterLeave, userId, leaveReason, meetMembers);
                await handler.InvokeAsync(this, args);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                trtcLocker.Release();
            }
        }

        #endregion

        #region TRTCCallBack

        /// 错误回调：SDK不可恢复的错误，一定要监听
        ///
        /// 建议您在监听到参数无效无法进房（ERR_INVALID_PARAMETER）、进房超时无法进房（ERR_ENTER_ROOM_TIMEOUT）、
        /// 心跳超时掉线（ERR_ROOM_REQUEST_TOKEN_HTTPS_TIMEOUT）等这些 SDK 不可恢复的错误时，
        /// 您可以弹出一个提示框，告知用户当前网络环境不佳，并触发退房操作。
        public void onEnterRoom(int result)
        {
            // A non-negative result is the time taken to enter, in milliseconds: 850 counts as
            // success and raises the local enter event, while -1 gives false.
            if (result < 0) // result 是进房耗时，取值 -1 为进房失败
            {
                mIsEnterSuccess = false;
            }
            else
            {
                mIsEnterSuccess = true;
            }
            logger.Debug("进入房间结果。result = {0}", result);
            // Completes the task returned by EnterRoomAsync, if one was started.
            enterTaskCompletionSource?.SetResult(mIsEnterSuccess);


            if (result >= 0)
            {
                // 进房
                OnUserEnterLeaveRoom(true, true, mUserId, 0);
            }
        }

        /// 房间退出回调
        public void onExitRoom(int reason)
        {
            // Clears the flag first so ExitRoom does not call exitRoom again for a room already
            // left.
            mIsEnterSuccess = false;
            logger.Debug("TRTC onExitRoom. reason = {0}", reason);
            OnUserEnterLeaveRoom(true, false, mUserId, reason);
        }

        /// 告知用户摄像头状态
        public void onUserVideoAvailable(string userId, bool available)
        {
            
            logger.Debug("TRTC onUserVideoAvailable. userId = {0}, available = {1}", userId, available);
            // Remote camera changes use the user id as the stream id and mark the change as not
            // local.
            OnStateChanged(userId, userId, TrtcOperateType.Camera, available, false);
        }

        /// 告知用户子流状态
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            logger.Debug("TRTC onUserSubStreamAvailable. userId = {0}, available = {1}", userId, available);
            // Only one sub-stream user is tracked: a second user's stream replaces the first, and
            // any user's stream ending clears it.
            if (available)
            {
                SubStreamUserId = userId;
            }
            else
            {
                SubStreamUserId = null;
            }
            OnStateChanged(userId, userId, TrtcOperateType.ShareScreen, available, false);
        }

        /// 告知用户音频可用性状态
        public void onUserAudioAvailable(string userId, bool available)
        {
            logger.Debug("TRTC onUserAudioAvailable. userId = {0}, available = {1}", userId, available);
            OnStateChanged(userId, userId, TrtcOperateType.Mic, available, false);
        }
        // 有用户加入当前房间的回调
        public void onRemoteUserEnterRoom(string userId)
        {
            logger.Debug("onRemoteUserEnterRoom. userId = {0}", userId);
            OnUserEnterLeaveRoom(false, true, userId, 0);
        }

        // 有用户离开当前房间的回调（有些SDK还有reason离开原因）
        public void onRemoteUserLeaveRoom(string userId, int reason)
        {
            logger.Debug("onRemoteUserLeaveRoom. userId = {0}, reason = {1}", userId, reason);
            OnUserEnterLeaveRoom(false, false, userId, reason);
        }



        /// <summary>
        /// The local quality is not forwarded.
        /// </summary>
        public void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {
            // Only the first remote entry (one with a userId) is forwarded. All other remote
            // entries are ignored.
            var quality = remoteQuality?.FirstOrDefault(dd => !string.IsNullOrEmpty(dd.userId));
            if (quality != null)
            {
                RemoteNetworkQuality?.Invoke(this, new NetworkQualityArgs(quality));
            }
        }

        /// <summary>
        /// Records the SDK's current camera device id once the camera is ready.
        /// </summary>
        public void onCameraDidReady()
        {
            if (Trtc != null)
                mCurCameraDevice = Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera).getDevicePID();
        }

        public void onMicDidReady()
        {
            if (Trtc != null)
                mCurMicDevice = Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic).getDevicePID();
        }

        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {
            // An empty report raises nothing; otherwise the whole array is passed on as received
            // and totalVolume is not used.
            if (userVolumesCount == 0) return;
            UserVoiceVolume?.Invoke(this, userVolumes);
        }

        /// <summary>
        /// The work is queued on the dispatcher of the thread running this callback; only camera,
        /// microphone and speaker changes are passed on.
        /// </summary>
        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                if (type == TRTCDeviceType.TRTCDeviceTypeCamera || type == TRTCDeviceType.TRTCDeviceTypeMic || type == TRTCDeviceType.TRTCDeviceTypeSpeaker)
                {
                    //更换设备
                    tRTVedioSetting.deviceId = deviceId;
                    tRTVedioSetting.type = type;
                    tRTVedioSetting.state = state;
                    DeviceChanged?.Invoke(this, tRTVedioSetting);
                }
            }));
        }

        /// <summary>
        /// Reports the level from the microphone test started by StartMicDevice.
        /// </summary>
        public void onTestMicVolume(uint volume)
        {
            TestVoiceVolume?.Invoke(this, volume);
        }

        public void onTestSpeakerVolume(uint volume)
        {
            TestSpeakerVolume?.Invoke(this, volume);
        }

        /// <summary>
        /// Only the enter-failure error is handled: it faults the pending enter task with a
        /// TxLiteAvException and runs ExitRoom; every other error code is ignored.
        /// </summary>
        public void onError(TXLiteAVError errCode, string errMsg, nint arg)
        {
            if (errCode == TXLiteAVError.ERR_ROOM_ENTER_FAIL)
            {
                enterTaskCompletionSource.TrySetException(new TxLiteAvException(errCode, errMsg));
                this.ExitRoom();
            }
        }

        #endregion
        #region 本地窗口


        /// <summary>
        /// Shares the window whose capture source id equals targetPtr, capturing into the sub
        /// stream with VideoConfig.ScreenEncParam.
        /// </summary>
        private void TurnShareWindowOn(string userId, IntPtr targetPtr, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            IntPtr renderHwnd = rendHwnd ?? IntPtr.Zero;
            var trtc = Trtc;
            // These sizes only control the thumbnails and icons the SDK builds while listing
            // sources.
            var thumbSizeStruct = new ManageLiteAV.SIZE() { cx = 120, cy = 70 }; // 缩略页大小
            var iconSizeStruct = new ManageLiteAV.SIZE() { cx = 20, cy = 20 }; // icon 大小
            var sourceList = trtc.getScreenCaptureSources(ref thumbSizeStruct, ref iconSizeStruct);
            var sourcecInfos = new List<TRTCScreenCaptureSourceInfo>();
            for (uint index = 0; index < sourceList.getCount(); index++)
            {
                var info = sourceList.getSourceInfo(index);
                if (info.type == TRTCScreenCaptureSourceType.TRTCScreenCaptureSourceTypeWindow)
                {
                    // Only window-type sources are compared, so a handle that names a whole screen
                    // is never matched and the method throws.
                    if (info.sourceId == targetPtr)
                    {
                        sourcecInfos.Add(info);
                    }
                }
            }

            if (sourcecInfos.Count < 1) throw new Exception("未获取到捕获屏幕");
            var source = sourcecInfos.First();
            var rect = new ManageLiteAV.RECT();
            var property = new ManageLiteAV.TRTCScreenCaptureProperty();
            // An all-zero rectangle and default capture properties are passed with the chosen
            // source.
            trtc.selectScreenCaptureTarget(ref source, ref rect, ref property);

            // 开启子流画面编码
            trtc.startScreenCapture(renderHwnd, TRTCVideoStreamType.TRTCVideoStreamTypeSub, VideoConfig.ScreenEncParam);

            // With loopback, system audio is captured too and mixed into the sub stream at volume
            // 50.
            if (withSysLoopBack)
            {
                trtc.startSystemAudioLoopback(null);
                trtc.setSubStreamMixVolume(50);
            }
            logger.Debug("本地窗口共享已开启");
            // The flags are set only after capture has started; if any earlier step throws, they
            // keep their previous values.
            SubStreamUserId = userId;
            IsShareScreenOn = true;
        }

        /// <summary>
        /// Same as the handle overload, except the window is found by an exact, case-sensitive
        /// match of its title to sourceName; if several windows share the title, the first one
        /// listed is used.
        /// </summary>
        private void TurnShareWindowOn(string userId, string windowTitle, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            IntPtr renderHwnd = rendHwnd ?? IntPtr.Zero;
            var trtc = Trtc;
            var thumbSizeStruct = new ManageLiteAV.SIZE() { cx = 120, cy = 70 }; // 缩略页大小
            var iconSizeStruct = new ManageLiteAV.SIZE() { cx = 20, cy = 20 }; // icon 大小
            var sourceList = trtc.getScreenCaptureSources(ref thumbSizeStruct, ref iconSizeStruct);
            var sourcecInfos = new List<TRTCScreenCaptureSourceInfo>();
            for (uint index = 0; index < sourceList.getCount(); index++)
            {
                var info = sourceList.getSourceInfo(index);
                if (info.type == TRTCScreenCaptureSourceType.TRTCScreenCaptureSourceTypeWindow)
                {
                    if (info.sourceName == windowTitle)
                    {
                        sourcecInfos.Add(info);
                    }
                }
            }

            if (sourcecInfos.Count < 1) throw new Exception("未获取到捕获屏幕");
            var source = sourcecInfos.First();
            var rect = new ManageLiteAV.RECT();
            var property = new ManageLiteAV.TRTCScreenCaptureProperty();
            trtc.selectScreenCaptureTarget(ref source, ref rect, ref property);

            // 开启子流画面编码
            trtc.startScreenCapture(renderHwnd, TRTCVideoStreamType.TRTCVideoStreamTypeSub, VideoConfig.ScreenEncParam);

            if (withSysLoopBack)
            {
                trtc.startSystemAudioLoopback(null);
                trtc.setSubStreamMixVolume(50);
            }
            logger.Debug("本地窗口共享已开启");
            SubStreamUserId = userId;
            IsShareScreenOn = true;
        }


        /// <summary>
        /// Takes the first capture source the SDK lists, whatever its type, with no filtering by
        /// window or screen.
        /// </summary>
        private void TurnShareScreen1On(string userId, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            IntPtr renderHwnd = rendHwnd ?? IntPtr.Zero;
            var trtc = Trtc;
            var thumbSizeStruct = new SIZE() { cx = 120, cy = 70 }; // 缩略页大小
            var iconSizeStruct = new SIZE() { cx = 20, cy = 20 }; // icon 大小
            var sourceList = trtc.getScreenCaptureSources(ref thumbSizeStruct, ref iconSizeStruct);
            // With no sources at all it throws before any capture starts.
            if (sourceList.getCount() < 1) throw new Exception("未获取到捕获屏幕");
            var source = sourceList.getSourceInfo(0);
            var rect = new ManageLiteAV.RECT();
            var property = new TRTCScreenCaptureProperty();
            trtc.selectScreenCaptureTarget(ref source, ref rect, ref property);

            // 开启子流画面编码
            trtc.startScreenCapture(renderHwnd, TRTCVideoStreamType.TRTCVideoStreamTypeSub, VideoConfig.ScreenEncParam);

            if (withSysLoopBack)
            {
                trtc.startSystemAudioLoopback(null);
                trtc.setSubStreamMixVolume(50);
            }
            logger.Debug("本地屏幕共享已开启");
            SubStreamUserId = userId;
            IsShareScreenOn = true;
        }

        /// <summary>
        /// Does nothing but log while a share is running; otherwise it starts the share and raises
        /// a local ShareScreen event under mUserId, not the userId argument.
        /// </summary>
        public void TurnShareWindowOnIfOff(string userId, IntPtr targetPtr, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            if (IsShareScreenOn)
            {
                logger.Debug("屏幕共享已开启，请勿重复操作。user = {0}", userId);
            }
            else
            {
                TurnShareWindowOn(userId, targetPtr, withSysLoopBack, rendHwnd);
                // Reached only if the share started, since a throw from TurnShareWindowOn skips
                // this event.
                OnStateChanged(mUserId, "", TrtcOperateType.ShareScreen, IsShareScreenOn,true);
            }
        }

        /// <summary>
        /// Title-based counterpart of the overload above, with the same guard and event.
        /// </summary>
        public void TurnShareWindowOnIfOff(string userId, string windowTitle, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            if (IsShareScreenOn)
            {
                logger.Debug("屏幕共享已开启，请勿重复操作。user = {0}", userId);
            }
            else
            {
                TurnShareWindowOn(userId, windowTitle, withSysLoopBack, rendHwnd);
                OnStateChanged(mUserId, "", TrtcOperateType.ShareScreen, IsShareScreenOn,true);
            }
        }

        /// <summary>
        /// Guarded start of sharing the first listed capture source.
        /// </summary>
        public void TurnShareScreen1OnIfOff(string userId, bool withSysLoopBack = true, IntPtr? rendHwnd = null)
        {
            if (IsShareScreenOn)
            {
                logger.Debug("屏幕共享已开启，请勿重复操作。user = {0}", userId);
            }
            else
            {
                TurnShareScreen1On(userId, withSysLoopBack, rendHwnd);
                OnStateChanged(mUserId, "", TrtcOperateType.ShareScreen, IsShareScreenOn,true);
            }
        }

        //关闭共屏
        public void TurnShareScreenOff()
        {
            //关闭系统声音采集
            var trtc = Trtc;
            // Stops loopback even if it was never started, and has no guard, so calling this while
            // sharing is off still raises an off event.
            trtc.stopSystemAudioLoopback();
            trtc.stopScreenCapture();
            logger.Debug("本地屏幕共享已关闭");
            IsShareScreenOn = false;
            SubStreamUserId = null;
            OnStateChanged(mUserId, "", TrtcOperateType.ShareScreen, IsShareScreenOn,true);
        }

        #endregion

        /// <summary>
        /// Passes the flag straight to the SDK: true mutes every remote user's audio and false
        /// restores it.
        /// </summary>
        public void muteAllRemoteAudioOff(bool mute)
        {
            Trtc.muteAllRemoteAudio(mute);
        }

        #region 属性变更事件接口
        /// <summary>
        /// Skips a request that matches the current state unless isEnforce is true, which repeats
        /// it anyway.
        /// </summary>
        public void TurnCamera(bool onOff, bool isEnforce = false)
        {
            if (onOff == IsCameraOn && !isEnforce)
            {
                logger.Debug("本地摄像头已开启/关闭，不需继续执行同样操作。");
                return;
            }
            var trtc = Trtc;
            if (onOff)
            {
                //查询摄像头设备列表
                var devicePID = Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera).getDevicePID();
                // With no current camera the request is dropped silently: IsCameraOn stays false
                // and no event is raised.
                if (!string.IsNullOrEmpty(devicePID))
                {
                    trtc.startLocalPreview(IntPtr.Zero);
                    logger.Debug("本地摄像头已开启");
                    IsCameraOn = true;
                    OnStateChanged(mUserId, "", TrtcOperateType.Camera, IsCameraOn,true);
                }
            }
            else
            {
                // Turning off needs no device check and always raises the event.
                trtc.stopLocalPreview();
                logger.Debug("本地摄像头已关闭");
                IsCameraOn = false;
                OnStateChanged(mUserId, "", TrtcOperateType.Camera, IsCameraOn,true);
            }
        }

        /// <summary>
        /// Same flow as TurnCamera, for the microphone and local audio capture.
        /// </summary>
        public void TurnMic(bool onOff, bool isEnforce = false)
        {
            if (onOff == IsMicOn && !isEnforce)
            {
                logger.Debug("本地话筒已开启/关闭，不需继续执行同样操作。");
                return;
            }
            var trtc = Trtc;
            if (onOff)
            {
                //查询麦克风列表
                var devicePID = Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic).getDevicePID();
                // With no current microphone nothing starts, IsMicOn stays unchanged and no event
                // is raised.
                if (!string.IsNullOrEmpty(devicePID))
                {
                    trtc.startLocalAudio(TRTCAudioQuality.TRTCAudioQualityDefault);
                    logger.Debug("本地话筒已开启");
             
                    IsMicOn = true;
                    OnStateChanged(mUserId, "", TrtcOperateType.Mic, IsMicOn,true);
                }
            }
            else
            {
                trtc.stopLocalAudio();
                logger.Debug("本地话筒已关闭");
                IsMicOn = false;
                OnStateChanged(mUserId, "", TrtcOperateType.Mic, IsMicOn,true);
            }
        }

        /// <summary>
        /// Starts the SDK microphone test with value passed unchanged; levels arrive through
        /// onTestMicVolume and the TestVoiceVolume event.
        /// </summary>
        public void StartMicDevice(uint value)
        {
            if (Trtc != null)
            {
                Trtc.getDeviceManager().startMicDeviceTest(value);
            }
        }

        public void StopMicDevice()
        {
            if (Trtc != null)
            {
                Trtc.getDeviceManager().stopMicDeviceTest();
            }
        }

        /// <summary>
        /// Starts the speaker test with value passed as is; levels arrive through
        /// onTestSpeakerVolume and the TestSpeakerVolume event.
        /// </summary>
        public void StartSpeakerDevice(string value)
        {
            if (Trtc != null)
            {
                Trtc.getDeviceManager().startSpeakerDeviceTest(value);
            }
        }

        public void StopSpeakerDevice()
        {
            if (Trtc != null)
            {
                Trtc.getDeviceManager().stopSpeakerDeviceTest();
            }
        }

       

        #endregion

        #region 设备变更通知接口
        /// <summary>
        /// These notifications only overwrite the stored device fields; they do not switch the SDK
        /// device.
        /// </summary>
        public void OnCameraDeviceChange(string deviceName)
        {
            mCurCameraDevice = deviceName;
        }

        public void OnMicDeviceChange(string deviceName)
        {
            mCurMicDevice = deviceName;
        }

        public void OnSpeakerDeviceChange(string deviceName)
        {
            mCurSpeakerDevice = deviceName;
        }
        #endregion

        #region 供外部调用取得与其他用户直接连接

        /// <summary>
        /// 了解TRTC的配置和特定协议。 
        /// </summary>
        public void Config(string trtcUserSign, int sdkAppId)
        {
            this.trtcUserSign = trtcUserSign;
            // The cast is unchecked by default, so a negative id wraps around: -1 becomes
            // 4294967295.
            this.appId = (uint)sdkAppId;
        }


        /// <summary>
        /// The returned task is not finished here: onEnterRoom completes it with true or false, and
        /// onError faults it for an enter failure.
        /// </summary>
        public Task<bool> EnterRoomAsync(uint roomId, string userId, CustomMembers customMembers)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Starts each room with an empty member list; the local user is added later by
            // onEnterRoom through OnUserEnterLeaveRoom.
            meetMembers.Clear();
            mUserId = userId;
            mRoomId = roomId;
            // Stored before entering, so an enter callback that comes at once finds this task.
            this.enterTaskCompletionSource = tcs;


            InitAndEnter(trtcUserSign, appId, roomId, userId, customMembers);
            if (Trtc != null)
                Trtc.enableAudioVolumeEvaluation(300);

            return tcs.Task;
        }

        /// <summary>
        /// Uninit runs first, then the SDK leaves the room only if entering succeeded, and local
        /// members and render counters are cleared in all cases.
        /// </summary>
        public void ExitRoom()
        {
            logger.Debug("即将手动退出TRTC");
            Uninit();

            // 退房
            // 这个一定要在 Uninit 的后面
            if (mIsEnterSuccess)
            {
                Trtc.exitRoom();
                // The callback is already removed, so onExitRoom does not clear the flag here.
                mIsEnterSuccess = false;
            }

            meetMembers.Clear();
            RenderCenter.ClearCounter();
            logger.Debug("完成手动退出TRTC");
        }

        


        /// <summary>
        /// 获取测试用的 userSig。
        ///
        /// 本函数仅用于本地开发调试，请勿将如下代码集成到最终产品中。正确做法是由业务服务器实现 userSig 的计算逻辑。
        /// 详情请参见：https://cloud.tencent.com/document/product/647/17275#Server。
        /// </summary>
        /// <param name="userId">String 类型的用户 ID</param>
        /// <param name="sdkAppId">SDKAppID，可以在 [实时语音控制台](https://console.cloud.tencent.com/trtc) 中找到</param>
        /// <param name="secretKey">签名私钥，可以在 [实时语音控制台](https://console.cloud.tencent.com/trtc) 中找到</param>
        /// <returns></returns>
        private static string? GenTestUserSig(string userId, uint sdkAppId, string secretKey)
        {
            // Returns null rather than a signature when the app id is zero or the key is null or
            // empty.
            if (sdkAppId == 0 || string.IsNullOrEmpty(secretKey)) return null;

            var api = new RENRILIO.Widgets.TXLiteAV.TLSSigAPIv2(sdkAppId, secretKey);
            // The user id is converted to UTF-8 before signing, and the validity passed is
            // 15552000 seconds, which is 180 days.
            return api.GenSig(RENRILIO.Widgets.TXLiteAV.Util.UTF16To8(userId), 15552000);
        }

        #endregion


        /// <summary>
        /// Only drops the SDK reference; it does not exit the room or unregister callbacks, and
        /// afterwards the methods with a null check simply do nothing.
        /// </summary>
        public void Dispose()
        {
            this.Trtc = null;
        }

        /// <summary>
        /// This callback and the other empty ones below are required by the callback interfaces and
        /// ignore their arguments.
        /// </summary>
        public void onRemoteVideoStatusUpdated(string userId, TRTCVideoStreamType streamType, TRTCAVStatusType status, TRTCAVStatusChangeReason reason, nint extrainfo)
        {
         
        }

        public void onLocalRecordBegin(int errCode, string storagePath)
        {
       
        }

        public void onLocalRecording(int duration, string storagePath)
        {
        
        }

        public void onLocalRecordComplete(int errCode, string storagePath)
        {
       
        }

        public void onSnapshotComplete(string userId, TRTCVideoStreamType type, byte[] data, uint length, uint width, uint height, TRTCVideoPixelFormat format)
        {
       
        }

        /// <summary>
        /// Log messages reach this method because InitAndEnter registers the log callback, and they
        /// are discarded.
        /// </summary>
        public void onLog(string log, TRTCLogLevel level, string module)
        {
           
        }
        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {

        }

        public void onSendFirstLocalAudioFrame()
        {

        }

        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {
           
        }

        public void onFirstAudioFrame(string userId)
        {

        }

        /// <summary>
        /// Warnings are discarded; only onError looks at SDK problems.
        /// </summary>
        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, nint arg)
        {
      
        }

        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {
       
        }

  

        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {
       
        }

        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {
            
        }

   

        public void onUserEnter(string userId)
        {
            
        }

        public void onUserExit(string userId, int reason)
        {
     
        }




        public void onStatistics(TRTCStatistics statis)
        {
        
        }

        /// <summary>
        /// Connection loss and recovery do not change the enter flag or the member list.
        /// </summary>
        public void onConnectionLost()
        {
          
        }

        public void onTryToReconnect()
        {
         
        }

        public void onConnectionRecovery()
        {
     
        }

        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
      
        }

        public void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize)
        {
         
        }

        public void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed)
        {
            
        }

        public void onRecvSEIMsg(string userId, byte[] message, uint msgSize)
        {
           
        }

        public void onStartPublishCDNStream(int errCode, string errMsg)
        {
        
        }

        public void onStopPublishCDNStream(int errCode, string errMsg)
        {
            
        }

        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {

        }

        public void onScreenCaptureCovered()
        {
      
        }

        /// <summary>
        /// Screen-capture state is tracked only by IsShareScreenOn, which these capture callbacks
        /// do not change.
        /// </summary>
        public void onScreenCaptureStarted()
        {
        
        }

        public void onScreenCapturePaused(int reason)
        {
           
        }

        public void onScreenCaptureResumed(int reason)
        {
          
        }

        public void onScreenCaptureStoped(int reason)
        {
     
        }


        public void onPlayBGMBegin(TXLiteAVError errCode)
        {
        
        }

        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {
       
        }

        public void onPlayBGMComplete(TXLiteAVError errCode)
        {
        
        }

        public void onAudioEffectFinished(int effectId, int code)
        {
      
        }


        public void onStartPublishing(int errCode, string errMsg)
        {
      
        }

        public void onStopPublishing(int errCode, string errMsg)
        {
       
        }

        public void onSwitchRoom(TXLiteAVError errCode, string errMsg)
        {

        }
 

        /// <summary>
        /// Device volume changes are not forwarded to any event.
        /// </summary>
        public void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted)
        {
        }

        public void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted)
        {
        }

       
    }
}
