/*
 * Drives the director screen of a meeting: it builds child screens, starts and stops an external
 * push-stream helper process, and mirrors the default speaker volume. Activation starts the
 * helper, binds the speaker, activates the child screens and subscribes to the helper's push-state
 * events; deactivation undoes these in turn. Commands reach the helper through
 * obsDirectorAccessor's Udp send methods, which carry the preview window handle and size,
 * settings, the room number, the stream address and recording start or stop. Once the expansion
 * window loads, an inject links it to the director view, and ChangeExpansion switches between that
 * link and a separate chat box window. Closing asks the user to confirm unless CloseWithoutHint is
 * set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using TalviRix.Client.Properties;
using TalviRix.Client.Views.Director;
using TalviRix.Framework;
using TalviRix.Framework.Models;
using static TalviRix.Framework.ObsDirector.socketModelInfo;
using MeldaVex.DapperFramework.Entity;
using NAudio.CoreAudioApi;
using NLog;
using SunTaiLibrary;
using static TalviRix.Client.Accessors.ObsDirectorAccessor;

namespace TalviRix.Client
{
    public class DirectorCenterViewModel : MeetingRoom
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private readonly IWindowManager windowManager;
        /// <summary>
        /// Resolves every child screen from the same lifetime scope. The two expansion screens are
        /// given this instance as DirectorCenterScreen.
        /// </summary>
        public DirectorCenterViewModel(ILifetimeScope lifetimeScope) : base(lifetimeScope)
        {
            windowManager = lifetimeScope.Resolve<IWindowManager>();
            RealtimeScreen = lifetimeScope.Resolve<RealtimeViewModel>();
            ChatScreen = lifetimeScope.Resolve<ChatManageViewModel>();
            MaterialScreen = lifetimeScope.Resolve<MaterialManageViewModel>();
            AttendeesScreen = lifetimeScope.Resolve<AttendeesViewModel>();

            LiveStreamExpansionScreen = lifetimeScope.Resolve<LiveStreamExpansionViewModel>();
            LiveStreamExpansionScreen.DirectorCenterScreen = this;
            LiveeChatBoxExpansionScreen = lifetimeScope.Resolve<LiveChatBoxExpansionViewModel>();
            LiveeChatBoxExpansionScreen.DirectorCenterScreen = this;

        }

        #region properties

        /// <summary>
        /// Reads the meeting held by httpAccessor on every get. PushToExpansion takes MeetRoomNo
        /// from it.
        /// </summary>
        public TalviRix_Meeting Meetings
        {
            get { return httpAccessor.Meeting; }
        }

        public RealtimeViewModel RealtimeScreen { get; }

        public IScreen ChatScreen { get; }
        public IScreen MaterialScreen { get; }
        public IScreen AttendeesScreen { get; }
        public LiveStreamExpansionViewModel LiveStreamExpansionScreen { get; }
        public LiveChatBoxExpansionViewModel LiveeChatBoxExpansionScreen { get; }

        private bool _isExpansion;
        public bool IsExpansion
        {
            get { return _isExpansion; }
            set
            {
                if (_isExpansion == value) return;
                _isExpansion = value;
                NotifyOfPropertyChange(() => IsExpansion);
            }
        }

        private bool _isPushing;
        /// <summary>
        /// Also raises a change for CanDirectorSetting, because that getter is the negation of this
        /// flag. StartPush reads the flag to pick the start or stop command.
        /// </summary>
        public bool IsPushing
        {
            get { return _isPushing; }
            set
            {
                if (_isPushing == value) return;
                _isPushing = value;
                NotifyOfPropertyChange(() => CanDirectorSetting);
                NotifyOfPropertyChange(() => IsPushing);
            }
        }

        private bool _isRecoding;
        /// <summary>
        /// DirectorRecoding reads this flag to pick between the recording start and stop commands.
        /// </summary>
        public bool IsRecoding
        {
            get { return _isRecoding; }
            set
            {
                if (_isRecoding == value) return;
                _isRecoding = value;
                NotifyOfPropertyChange(() => IsRecoding);
            }
        }

        private bool _isAudioStatus;
        /// <summary>
        /// AudioStopRecoding reads this flag: true mutes all remote audio and false unmutes it.
        /// </summary>
        public bool IsAudioStatus
        {
            get { return _isAudioStatus; }
            set
            {
                if (_isAudioStatus == value) return;
                _isAudioStatus = value;
                NotifyOfPropertyChange(() => IsAudioStatus);
            }
        }
        #endregion impl

        #region speaker

        /// <summary>
        /// Null when no device could be loaded and after DestoryNAudio. SpeakerVolumnDragCompleted
        /// checks for null before writing to it.
        /// </summary>
        private MMDevice defaultOutputDevice;

        private double _speakerVolumn;
        /// <summary>
        /// Holds the endpoint's scalar volume on a 0 to 1 scale. Device notifications set it, and
        /// SpeakerVolumnDragCompleted writes it back to the device. The setter skips equal values,
        /// so an echo of the same level raises no change.
        /// </summary>
        public double SpeakerVolumn
        {
            get { return _speakerVolumn; }
            set
            {
                if (_speakerVolumn == value) return;
                _speakerVolumn = value;
                NotifyOfPropertyChange(() => SpeakerVolumn);
            }
        }

        /// <summary>
        /// Runs on every change of the endpoint volume, including changes made outside this screen,
        /// and keeps the slider value in step with the device.
        /// </summary>
        private void OutputDevice_OnVolumeChanged(AudioVolumeNotificationData data)
        {
            SpeakerVolumn = data.MasterVolume;
        }

        /// <summary>
        /// Takes the default render endpoint for the multimedia role, then disposes the enumerator
        /// once the device is held. It subscribes before reading the first level, so the slider
        /// starts at the current volume. On any exception the device stays null and a warning is
        /// logged, and the screen goes on without speaker control.
        /// </summary>
        private void TryLoadNAudio()
        {
            try
            {
                var enumerator = new MMDeviceEnumerator();
                defaultOutputDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                enumerator.Dispose();
                defaultOutputDevice.AudioEndpointVolume.OnVolumeNotification
                    += OutputDevice_OnVolumeChanged;
                SpeakerVolumn = defaultOutputDevice.AudioEndpointVolume.MasterVolumeLevelScalar;
            }
            catch (Exception ex)
            {
                defaultOutputDevice = null;
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// Safe to call when loading failed or it already ran, because of the null check.
        /// Unsubscribing keeps the device from calling back into a deactivated screen; the device
        /// is released, and the next activation binds it again.
        /// </summary>
        private void DestoryNAudio()
        {
            if (defaultOutputDevice == null) { return; }
            defaultOutputDevice.AudioEndpointVolume.OnVolumeNotification
                -= OutputDevice_OnVolumeChanged;
            defaultOutputDevice.Dispose();
            defaultOutputDevice = null;
        }

        #endregion
        /// <summary>
        /// The view may only be read on the UI thread, so the handle is captured inside OnUIThread
        /// and returned afterwards. Null means no DirectorCenterView is attached.
        /// </summary>
        private IntPtr? GetPushStreamPreviewHandle()
        {
            IntPtr? hWnd = null;
            this.OnUIThread(() =>
            {
                if (GetView() is DirectorCenterView mWindow)
                {
                    hWnd = mWindow.PushStreamHandle;
                }
            });
            return hWnd;
        }

        /// <summary>
        /// obs错误信息回调事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ObsDirectorAccessor_ObsPushChanged(object sender, stPushStreamMsg_Push_Reveice e)
        {
            // Turns helper error codes into toasts. ERR_BIND_WINDOW resends the preview window
            // through PVW instead. ERR_SUCCESSE and any unlisted code do nothing.
            switch (e.m_State)
            {
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_SUCCESSE:
                    break;
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_NO_WINDOW:
                    windowAccessor.Toast("推送窗体不存在");
                    break;
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_BIND_WINDOW:
                    PVW();
                    break;
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_CREATE_SERVER_FAIL:
                    windowAccessor.Toast("连接服务器失败");
                    break;
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_INVALID_URL:
                    windowAccessor.Toast("无效的URL");
                    break;
                case stPushStreamMsg_Push_Req.enum_ErrorCode.ERR_INVALID_STREAM:
                    windowAccessor.Toast("非法流");
                    break;
            }
        }

        /// <summary>
        /// 更新推流窗口
        /// </summary>
        public void PVW()
        {
            // Sends the preview window's native handle and its on-screen pixel size to the helper
            // so it can draw into it. For example, Left 100 and Right 740 give a width of 640.
            // Without an attached view there is no window to send yet.
            var handle = GetPushStreamPreviewHandle();
            if (handle == null) return;
            // GetWindowRect fills this rectangle in screen coordinates, so the differences below
            // are the window's pixel size.
            RECT outRect = new RECT();

            IntPtr hwnd = handle.Value;
            ObsDirectorAccessor.GetWindowRect(hwnd, ref outRect);

            int width = outRect.Right - outRect.Left;
            int height = outRect.Bottom - outRect.Top;

            // The explicit IntPtr to int conversion throws OverflowException on 64-bit when the
            // handle lies outside the int range.
            int handleValue = (int)hwnd;

            obsDirectorAccessor.UdpSendPVW(handleValue, width, height, stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_PVW);
        }


        #region

        /// <summary>
        /// 联接延展屏口
        /// </summary>
        /// <param name="dcv"></param>
        private void ConnectLiveStreamExpansionScreenView(DirectorCenterView dcv)
        {
            // The view of the expansion window exists only once it has loaded, so the inject is
            // built inside ViewLoaded and not straight after ShowWindow. The handler of an earlier
            // view load is replaced, so one inject is built per expansion load.
            LiveStreamExpansionScreen.ViewLoaded -= liveStreamExpansionViewLoaded;
            // The lambda captures dcv, so each inject pairs this director view with the expansion
            // view that just loaded. A newer inject replaces the field, and ChangeExpansion always
            // uses the latest one.
            liveStreamExpansionViewLoaded = (sender, args) =>
            {

                liveStreamExpansionInject = new LiveStreamExpansionInject(dcv, args.View);
                liveStreamExpansionInject.Connect();


            };
            LiveStreamExpansionScreen.ViewLoaded += liveStreamExpansionViewLoaded;
            // Showing the window is what causes the load that runs the handler above.
            windowAccessor.ShowWindow(LiveStreamExpansionScreen);
        }

        /// <summary>
        /// 切换延展屏
        /// </summary>
        public void ChangeExpansion()
        {
            // Until the expansion view has loaded once there is no inject, so the toggle does
            // nothing.
            if (liveStreamExpansionInject == null) return;
            // IsExpansion already holds the new state here. True unlinks the stream window,
            // maximizes it on the last monitor and shows the chat box maximized there as well.
            // False links the stream window again and hides the chat box.
            if (IsExpansion)
            {
                liveStreamExpansionInject.Disconnect();
                if (LiveStreamExpansionScreen.GetView() is LiveStreamExpansionView streamView)
                {
                    streamView.MaxmizeInLastMonitor();
                }
                windowManager.ShowWindow(LiveeChatBoxExpansionScreen);
                if (LiveeChatBoxExpansionScreen.GetView() is LiveChatBoxExpansionView chatView)
                {
                    chatView.MaxmizeInLastMonitor();
                }
            }
            else
            {
                liveStreamExpansionInject.Connect();
                if (LiveeChatBoxExpansionScreen.GetView() is LiveChatBoxExpansionView chatView)
                {
                    chatView.ScreenHiddenWindow();
                }
            }
            // Passes the final state on to the expansion screen so both screens agree.
            LiveStreamExpansionScreen.IsExpansion = IsExpansion;
        }


        #endregion
        #region  基础ViewModel 

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            if (view is DirectorCenterView dcv)
            {
                // Called on every view load; each call replaces the ViewLoaded handler.
                ConnectLiveStreamExpansionScreenView(dcv);

            }
        }
        protected override void OnInitialize()
        {
            base.OnInitialize();

        }
        /// <summary>
        /// Order of activation: the helper process first, then the speaker, the child screens and
        /// finally the push-state subscription.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            // Started on every activation, because every deactivation kills it.
            StartObsPush();

            TryLoadNAudio();

            this.ActivateAll(RealtimeScreen, ChatScreen, AttendeesScreen, MaterialScreen);
            obsDirectorAccessor.ObsPushChanged += ObsDirectorAccessor_ObsPushChanged;
        }
        /// <summary>
        /// Reverses activation: the helper is killed, the receive thread is stopped, the handler is
        /// removed and the device is released. The expansion windows are closed only on a real
        /// close, so a plain deactivation leaves them open.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            KillObsPush();

            // 关闭接收线程
            ObsDirectorAccessor.threadReceive.Abort();
            obsDirectorAccessor.ObsPushChanged -= ObsDirectorAccessor_ObsPushChanged;
            DestoryNAudio();
            if (close)
            {
                if (LiveStreamExpansionScreen.IsActive)
                {
                    LiveStreamExpansionScreen.TryClose();
                }
                if (LiveeChatBoxExpansionScreen.IsActive)
                {
                    LiveeChatBoxExpansionScreen.TryClose();
                }
            }
        }

        public override async void CanClose(Action<bool> callback)
        {
            // A close the code forces itself (CloseWithoutHint) goes ahead; otherwise only when the user confirms.
            var canClose = CloseWithoutHint || await windowAccessor.ConfirmAsync("是否要退出会议？一些操作可能不会被保存。", "退出", MessageBoxImage.None);
            callback?.Invoke(canClose);
        }

        #endregion

        #region 指挥端

        /// <summary>
        /// Trtc远端网络质量改变通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void TrtcAccessor_RemoteNetworkQuality(object sender, NetworkQualityArgs e) { }

        /// <summary>
        /// Trtc联入，退出房间通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs e)
        {
            // A member who leaves is dropped from the canvas's multi-camera material.
            if (!e.State)
            {
                eventAggregator.PublishOnUIThread(new MultiCameraMaterialMsg(e.UserId));
            }
            return base.TrtcAccessor_UserEnterLeaveRoom(sender, e);
        }

        /// <summary>
        /// Trtc状态改变通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            return base.TrtcAccessor_StateChanged(sender, e);
        }

        /// <summary>
        /// Only rename commands are handled. The GUID is the first operating user, or the default
        /// when there is none, and the notification is published on the UI thread.
        /// </summary>
        protected override async void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
        {

            if (e.Args.Command == CustomCommand.CMD_WS_MEETING_RENAME)
            {
                var guid = e.Args.SocketCommand.OperatingUserGuid.FirstOrDefault();
                var name = e.Args.ReNameInfos.Name;
                await eventAggregator.PublishOnUIThreadAsync(new RenameNotification(guid, name));
            }
        }
        #endregion

        #region 推流

        /// <summary>
        /// 启动obs推流
        /// </summary>
        public  void StartObsPush()
        {
                // Both paths are relative to the current directory, not to the executable's
                // location, so a different working directory makes the existence check fail.
                string path= System.IO.Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit\TalviRixObsPush.exe");

            string workingDirectory = System.IO.Path.Combine(Environment.CurrentDirectory, @"ObsPushs\ObsPush\bin\64bit");

            if (!System.IO.File.Exists(path))
            {
                windowAccessor.Toast("推流服务启动失败，缺少文件");
                return;
            }

            //判断是否已经启动

            var processes = System.Diagnostics.Process.GetProcesses();

            // Returns as soon as a process with exactly this name is found, so a second helper is
            // never started while one is running.
            for (int i = 0; i < processes.GetLength(0); i++)
            {
                if (processes[i].ProcessName.Equals("TalviRixObsPush"))
                {
                    return;
                }
            }
            // The helper is started with no console window and with its own folder as working
            // directory.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = path;
                startInfo.UseShellExecute = false;
            startInfo.WorkingDirectory = workingDirectory;
                startInfo.CreateNoWindow = true;
                startInfo.Verb = "runas";
                Process.Start(startInfo);
   
        }

        /// <summary>
        /// Resets the expansion materials from the realtime screen's current template and
        /// materials. It then sends the settings, the preview window and the room number, with
        /// one-second waits between the three sends.
        /// </summary>
        public async void PushToExpansion()
        {
            var materials = RealtimeScreen.Materials;

            LiveStreamExpansionScreen.ResetMaterials(RealtimeScreen.CurrentTemplate, materials);
            //发送模板
            obsDirectorAccessor.UdpPVWSeetingSend(stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_PVW_SETING);

            await Task.Delay(1000);
            PVW();
            await Task.Delay(1000);

            //发送权限
            obsDirectorAccessor.UdpSend(Convert.ToString( Meetings.MeetRoomNo), stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_PVW_TRTC);
        }

        /// <summary>
        /// 推流开关
        /// </summary>
        public async void StartPush()
        {
            // Only when the expansion screen is active does it fetch the stream address, on every
            // call, and send start or stop according to IsPushing. Otherwise it clears IsPushing
            // and opens the expansion window, so the first toggle only opens the window.
            if (LiveStreamExpansionScreen.IsActive)
            {
                var address = await httpAccessor.SelectSertamAddressAsync();//获取地址
                if (IsPushing)
                    obsDirectorAccessor.UdpSend(address.StreamAddress, stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_START);
                else
                    obsDirectorAccessor.UdpSend(address.StreamAddress, stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_STOP);
            }
            else
            {
                IsPushing = false;
                windowAccessor.ShowWindow(LiveStreamExpansionScreen);
            }
        }
        /// <summary>
        /// 退出obs
        /// </summary>
        public  void KillObsPush()
        {

            // Kills every process whose name contains the helper's name. This matches more widely
            // than the exact-name check in StartObsPush.
            var processes = System.Diagnostics.Process.GetProcesses();

            for (int i = 0; i < processes.GetLength(0); i++)
            {
                if (processes[i].ProcessName.Contains("TalviRixObsPush"))
                {
                    processes[i].Kill();
                }
            }
        }

        public void IsEditingChanged(bool isChecked)
        {
            // Broadcasts the edit toggle through the event aggregator, so screens that handle
            // IsEditingChangedMsg can react.
            eventAggregator.PublishOnUIThread(new IsEditingChangedMsg(isChecked));
        }
        #endregion

        #region 指挥端设置

        /// <summary>
        /// 跳转到指挥端设置
        /// </summary>
        public bool CanDirectorSetting
        {
            // Settings open only while nothing is being pushed. IsPushing raises the change that
            // refreshes this value.
            get { return !IsPushing; }
        }
        /// <summary>
        /// 指挥端设置
        /// </summary>
        public void DirectorSetting()
        {
            // Each call resolves a new settings view model from the scope and shows it as a modal
            // dialog.
            var viewModel = lifetimeScope.Resolve<DirectorSettingViewModel>();
            windowManager.ShowDialog(viewModel);

        }
        #endregion


        #region 录制
        /// <summary>
        /// 开始结束录制
        /// </summary>
        public void DirectorRecoding() {
            if (IsRecoding)
                obsDirectorAccessor.UdpSendRocding(stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_REOCDING_START);
            else
            {
                IsRecoding = false;
                obsDirectorAccessor.UdpSendRocding(stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PUSH_REOCDING_STOP);
            }
        }

        #endregion

        #region 声音
        /// <summary>
        /// 控制静音
        /// </summary>
        public void AudioStopRecoding()
        {
            if (IsAudioStatus)
                trtcAccessor.muteAllRemoteAudioOff(true);
            else
            {
                IsAudioStatus = false;
                trtcAccessor.muteAllRemoteAudioOff(false);
            }
        }

        /// <summary>
        /// 输出设备虚拟声音
        /// </summary>
        public void SpeakerVolumnDragCompleted()
        {
            // Values outside the 0 to 1 scalar range are dropped, as is the case with no loaded
            // device. A failed write is logged, not thrown.
            if (SpeakerVolumn < 0 || SpeakerVolumn > 1) return;
            if (defaultOutputDevice is null) return;
            try
            {
                defaultOutputDevice.AudioEndpointVolume.MasterVolumeLevelScalar = (float)SpeakerVolumn;
            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }


        #endregion
        #region  obs舞台位置

        /// <summary>
        /// Null until the expansion view first loads. It is set by the handler built in
        /// ConnectLiveStreamExpansionScreenView.
        /// </summary>
        private LiveStreamExpansionInject liveStreamExpansionInject;
        /// <summary>
        /// Kept in a field so the next connect can unsubscribe it before adding a new one.
        /// </summary>
        private EventHandler<ViewLoadedEventArgs<LiveStreamExpansionView>> liveStreamExpansionViewLoaded;

        /// <summary>
        /// Any resize of the preview panel resends the window handle and the new pixel size through
        /// PVW.
        /// </summary>
        public void PushStreamPreviewPanelSizeChanged(SizeChangedEventArgs arg)
        {
            PVW();
        }

        #endregion
    }
}
