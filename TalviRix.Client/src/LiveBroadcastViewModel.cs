/*
 * View model for one live-broadcast meeting room window, built on MeetingRoom. It holds the chat,
 * attendee, video and mic-list child screens it is given, activates three of them, and passes the
 * host-or-director role flag to the attendee and chat screens. Websocket commands from
 * httpAccessor drive the local mic, camera and screen share through trtcAccessor. Local TRTC state
 * changes update bindable flags and open or close the countdown, tips and mini-video windows while
 * the main window is minimized or restored. Device lists come from the TRTC device manager when
 * the view loads and are rebuilt on DeviceChanged. An external push helper process starts on
 * initialize and is killed on every deactivation, and closing shows a confirm dialog unless
 * CloseWithoutHint is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using TalviRix.Framework.Interface;
using TalviRix.Framework.ObsDirector;
using static TalviRix.Framework.ObsDirector.socketModelInfo;
using MeldaVex.DapperFramework.Entity;
using ManageLiteAV;
using Newtonsoft.Json;
using NLog;
using SunTaiLibrary;
using TImSdk;

namespace TalviRix.Client
{
    /// <summary>
    /// Members such as trtcAccessor, httpAccessor, windowAccessor, obsDirectorAccessor,
    /// eventAggregator, lifetimeScope, MeetMember, Meeting, User and CloseWithoutHint are inherited
    /// from MeetingRoom or its bases, not declared here.
    /// </summary>
    public class LiveBroadcastViewModel : MeetingRoom
    {
        /// <summary>
        /// One static logger is shared by every room instance; it records failures that the
        /// try/catch blocks swallow.
        /// </summary>
        private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used to show both modal dialogs (invite, close, kicked offline) and modeless windows
        /// (countdown, tips, mini video, device settings).
        /// </summary>
        private readonly IWindowManager windowManager;

        /// <summary>
        /// Its RestoreLiveBroadcast event, hooked in the constructor, clears the share flag and
        /// brings this window back to normal size.
        /// </summary>
        private readonly ScreenSharingTipsViewModel screenSharingTipsScreen;
        private readonly VideoOrAudioSettingViewModel VideoOrAudioSettingScreen;

        /// <summary>
        /// Given the LiveVideoScreen instance in the constructor and shown as a separate window
        /// while the screen is shared.
        /// </summary>
        private readonly MiniLocalVideoViewModel MiniLocalVideoScreen;

        /// <summary>
        /// Used only by SetRecordingDir to read the recording folder from the push helper's ini
        /// file.
        /// </summary>
        private readonly Common.ConfigIniHelper configIniHelper;

        private EvenMichaelPersonnelViewModel michaelPersonnelScreen;
        /// <summary>
        /// Stored as the WPF visibility name, not an enum; EvenMichaelPersonnel switches it between
        /// "Hidden" and "Visible".
        /// </summary>
        private string michaelPersonnelScreenVisibility = "Hidden";
        private bool isEvenMichaelEnabled = false;
        private bool isShowChatBox;
        private bool isShowAttendees;
        private bool isShowAdvertisement = true;
        /// <summary>
        /// Each pair is device PID as key and display name as value, in the same order as the TRTC
        /// collection, so SelectedMicIndex is a position in this list.
        /// </summary>
        private BindableCollection<KeyValuePair<string, string>> micDevices = new BindableCollection<KeyValuePair<string, string>>();
        private BindableCollection<KeyValuePair<string, string>> cameraDevices = new BindableCollection<KeyValuePair<string, string>>();
        /// <summary>
        /// Whether a countdown window appears when sharing starts; true until Time() overwrites it
        /// with the meeting's setting.
        /// </summary>
        private bool countdown = true;
        /// <summary>
        /// This default of 15 minutes applies until Time() loads the meeting's own countdown
        /// settings.
        /// </summary>
        private int countdownTime = 15;
        /// <summary>
        /// Position in MicDevices of the device TRTC reports as current; it is -1 after
        /// MicDeviceChanged if the chosen pair is not in the list.
        /// </summary>
        private int selectedMicIndex;
        private int selectedCameraIndex;
        private bool isLocalCameraOn;
        private bool isLocalMicOn;
        private bool isPopupCameraOpen;
        private bool isPopupMicOpen;
        private bool isLocalRecordOn = false;
        private bool isPopupRecordOpen;
        private bool isLocalShareScreen;
        private string informsText;
        /// <summary>
        /// Holds the folder read by SetRecordingDir and is passed to the shell to open it.
        /// </summary>
        private string rocdingAddressMessage;
        /// <summary>
        /// Resolved once at construction against the process working directory, the same base
        /// folder StartObsPush uses for the helper executable.
        /// </summary>
        private string obsPushConfigPath = Path.Combine(Environment.CurrentDirectory, "ObsPushs\\ObsPush\\bin\\64bit\\config.ini");
        /// <summary>
        /// Backing field for LbView; stays null until OnViewAttached receives a LiveBroadcastView,
        /// and SetWindowState depends on it.
        /// </summary>
        private LiveBroadcastView lbView;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lifetimeScope"></param>
        /// <param name="ChatBoxScreen"></param>
        /// <param name="LiveVideoScreen"></param>
        /// <param name="AttendeesScreen"></param>
        /// <param name="michaelPersonnelScreen"></param>
        /// <param name="windowManager"></param>
        /// <param name="timeCountDown"></param>
        /// <param name="screenSharingTipsScreen"></param>
        public LiveBroadcastViewModel(ILifetimeScope lifetimeScope,
            ChatBoxViewModel ChatBoxScreen,
            LiveVideoViewModel LiveVideoScreen,
            AttendeesViewModel AttendeesScreen,
            EvenMichaelPersonnelViewModel michaelPersonnelScreen,
            IWindowManager windowManager,
            TimeCountDownViewModel timeCountDown,
            ScreenSharingTipsViewModel screenSharingTipsScreen,
            VideoOrAudioSettingViewModel VideoOrAudioSettingScreen,
            MiniLocalVideoViewModel MiniLocalVideoScreen,
            Common.ConfigIniHelper configIniHelper
            )
            : base(lifetimeScope)
        {
            this.ChatBoxScreen = ChatBoxScreen;
            this.AttendeesScreen = AttendeesScreen;
            // Goes through the property setter, so it raises a change notification, while the
            // other child screens are get-only properties set directly.
            this.MichaelPersonnelScreen = michaelPersonnelScreen;
            this.LiveVideoScreen = LiveVideoScreen;
            this.windowManager = windowManager;
            this.screenSharingTipsScreen = screenSharingTipsScreen;
            this.VideoOrAudioSettingScreen = VideoOrAudioSettingScreen;
            this.MiniLocalVideoScreen = MiniLocalVideoScreen;
            this.configIniHelper = configIniHelper;
            //添加小窗口视频的实例
            MiniLocalVideoScreen.liveVideoScreen = this.LiveVideoScreen;
            // The countdown screen is stored here and reused for every share; only its
            // CountDownTime is refreshed before each showing.
            this.timeCountDown = timeCountDown;

            // The role is read twice from MeetMember. Because the getter reads
            // AttendeesScreen.IsCompereOrDirector, if the attendee screen already holds the same
            // value the setter returns early and ChatBoxScreen is not updated.
            IsCompereOrDirector = MeetMember.GetMemberRole() == CustomMembers.Chair
                || MeetMember.GetMemberRole() == CustomMembers.Director;

            // Raised by the tips window; clears the local share flag and restores the main window,
            // which needs LbView to be set already.
            screenSharingTipsScreen.RestoreLiveBroadcast += () =>
            {
                IsLocalShareScreen = false;
                SetWindowState(WindowState.Normal);
            };
            // Group system notices are hooked at construction, before activation; OnDeactivate
            // removes this handler only when the room is actually closing.
            Subscription();
            // Gives the attendee screen a reference back to this room.
            this.AttendeesScreen.ParentScreen = this;
        }

        #region Logic

        //会议倒计时
        private readonly TimeCountDownViewModel timeCountDown;

        //调用系统发送 Http 请求状态
        public void Subscription()
        {
            // A static event, so each call to Subscription adds another handler; the room then
            // stays reachable from EventServer until the matching removal in OnDeactivate.
            EventServer.sendIM_MessageGroupSystemMsgEvent += this.EventServer_sendIM_MessageGroupSystemMsgEvent;
        }

        /// <summary>
        /// 通知播报
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_sendIM_MessageGroupSystemMsgEvent(string json_msg_array)
        {
            // Starts as an empty string, so a notice that is not a group system element clears
            // InformsText, and HaveInformsText becomes false.
            var InformsBroadcast = "";
            // Only the first message in the array is examined; an empty array or an element-less
            // message throws on the next line.
            System.Collections.Generic.List<TImSdk.Message> messageList = JsonConvert.DeserializeObject<List<TImSdk.Message>>(json_msg_array);
            var firstElem = messageList[0].Message_Elem_Array[0];
            if (firstElem.Elem_Type == TIMElemType.GroupSystem)
            {
                // Every element of the first message is cast and read in turn, so with several
                // elements only the last element's user data is kept.
                foreach (var elem in messageList[0].Message_Elem_Array)
                {
                    // A direct cast: any element in the loop that is not a GroupReportElem throws
                    // InvalidCastException.
                    GroupReportElem reportElem = (GroupReportElem)elem;
                    InformsBroadcast = reportElem.Group_Report_Elem_User_Data.ToString();
                }
            }
            // The setter compares ordinally, so repeating the same notice text raises no property
            // change.
            InformsText = InformsBroadcast;
        }

        #endregion

        #region PROP

        /// <summary>
        /// 聊天窗口
        /// </summary>
        public ChatBoxViewModel ChatBoxScreen { get; }

        /// <summary>
        /// 参会人
        /// </summary>
        public AttendeesViewModel AttendeesScreen { get; }

        /// <summary>
        /// 麦克风人员名单
        /// </summary>
        public EvenMichaelPersonnelViewModel MichaelPersonnelScreen
        {
            get => michaelPersonnelScreen;
            set
            {
                // Equals here is object equality, so assigning the same instance is ignored.
                if (Equals(michaelPersonnelScreen, value)) return;
                michaelPersonnelScreen = value;
                OnPropertyChanged(() => MichaelPersonnelScreen);
            }
        }

        /// <summary>
        /// 是否看到选人作答窗口。
        /// </summary>
        public string MichaelPersonnelScreenVisibility
        {
            get => michaelPersonnelScreenVisibility;
            set
            {
                // Ordinal comparison, so "hidden" and "Hidden" count as different values.
                if (string.Equals(michaelPersonnelScreenVisibility, value, StringComparison.Ordinal)) return;
                michaelPersonnelScreenVisibility = value;
                OnPropertyChanged(() => MichaelPersonnelScreenVisibility);
            }
        }

        /// <summary>
        /// 视频窗口
        /// </summary>
        public LiveVideoViewModel LiveVideoScreen { get; }

        /// <summary>
        /// 是否是会议主持人。
        /// </summary>
        public bool IsCompere => MeetMember.GetMemberRole() == CustomMembers.Chair;

        /// <summary>
        /// 是否是会议主持人或者助教。
        /// </summary>
        public bool IsCompereOrDirector
        {
            // There is no backing field here; the value lives on AttendeesScreen, which makes that
            // screen the single source of the flag.
            get => AttendeesScreen.IsCompereOrDirector;
            set
            {
                if (IsCompereOrDirector == value) return;
                // AttendeesScreen is set first, and ChatBoxScreen gets the same value so both
                // child screens show host-only controls together.
                AttendeesScreen.IsCompereOrDirector = value;
                ChatBoxScreen.IsCompereOrDirector = value;
                OnPropertyChanged(() => IsCompereOrDirector);
            }
        }

        /// <summary>
        /// 是否已开启麦克风管理。
        /// </summary>
        public bool IsEvenMichaelEnabled
        {
            // Set only through OffOnEvenMichael; read by EvenMichaelPersonnel and by the
            // EvenMichaelEnable websocket branch.
            get => isEvenMichaelEnabled;
            set
            {
                if (isEvenMichaelEnabled == value) return;
                isEvenMichaelEnabled = value;
                OnPropertyChanged(() => IsEvenMichaelEnabled);
            }
        }

        /// <summary>
        /// 是否显示聊天窗口。
        /// </summary>
        public bool IsShowChatBox
        {
            get => isShowChatBox;
            set
            {
                if (isShowChatBox == value) return;
                isShowChatBox = value;
                OnPropertyChanged(() => IsShowChatBox);
            }
        }

        /// <summary>
        /// 是否显示与会者窗口。
        /// </summary>
        public bool IsShowAttendees
        {
            get => isShowAttendees;
            set
            {
                if (isShowAttendees == value) return;
                isShowAttendees = value;
                OnPropertyChanged(() => IsShowAttendees);
            }
        }

        /// <summary>
        /// 是否显示软件右下角的广告图。
        /// </summary>
        public bool IsShowAdvertisement
        {
            get => isShowAdvertisement;
            set
            {
                if (isShowAdvertisement == value) return;
                isShowAdvertisement = value;
                OnPropertyChanged(() => IsShowAdvertisement);
            }
        }

        /// <summary>
        /// 是否显示与会者窗口。
        /// </summary>
        public void ShowAttendees() => IsShowAttendees = !IsShowAttendees;

        /// <summary>
        /// 是否显示聊天窗口。
        /// </summary>
        public void ShowChatBox() => IsShowChatBox = !IsShowChatBox;

        /// <summary>
        /// 关闭右下角的广告图。
        /// </summary>
        public void CloseAdvertisement() => IsShowAdvertisement = false;

        /// <summary>
        /// 麦克风设备列表。
        /// </summary>
        public BindableCollection<KeyValuePair<string, string>> MicDevices
        {
            get => micDevices;
            set
            {
                // Compares against the current list through the property; replacing the collection
                // swaps the binding target, while Clear and Add on the same instance update it in
                // place.
                if (Equals(MicDevices, value)) return;
                micDevices = value;
                OnPropertyChanged(() => MicDevices);
            }
        }

        /// <summary>
        /// 摄像头设备列表。
        /// </summary>
        public BindableCollection<KeyValuePair<string, string>> CameraDevices
        {
            get => cameraDevices;
            set
            {
                if (Equals(CameraDevices, value)) return;
                cameraDevices = value;
                OnPropertyChanged(() => CameraDevices);
            }
        }

        /// <summary>
        /// 会议进入时是否倒计时。
        /// </summary>
        public bool Countdown
        {
            get => countdown;
            set
            {
                if (countdown == value) return;
                countdown = value;
                OnPropertyChanged(() => Countdown);
            }
        }

        /// <summary>
        /// 会议进入时倒计时的分钟数。
        /// </summary>
        public int CountdownTime
        {
            // Value is in minutes; copied into timeCountDown.CountDownTime each time sharing
            // starts with Countdown enabled.
            get => countdownTime;
            set
            {
                if (countdownTime == value) return;
                countdownTime = value;
                OnPropertyChanged(() => CountdownTime);
            }
        }

        /// <summary>
        /// 麦克风列表的项。
        /// </summary>
        public int SelectedMicIndex
        {
            // Written by TryLoad, both Refresh methods and MicDeviceChanged; an index that matches
            // no device keeps its previous value.
            get => selectedMicIndex;
            set
            {
                if (selectedMicIndex == value) return;
                selectedMicIndex = value;
                OnPropertyChanged(() => SelectedMicIndex);
            }
        }

        /// <summary>
        /// 摄像头列表的项。
        /// </summary>
        public int SelectedCameraIndex
        {
            // Kept in step with CameraDevices the same way SelectedMicIndex follows MicDevices.
            get => selectedCameraIndex;
            set
            {
                if (selectedCameraIndex == value) return;
                selectedCameraIndex = value;
                OnPropertyChanged(() => SelectedCameraIndex);
            }
        }

        /// <summary>
        /// 本地是否开启摄像头。
        /// </summary>
        public bool IsLocalCameraOn
        {
            // Mirrors TRTC state: TrtcAccessor_StateChanged sets it from local camera events, and
            // OffOnCamera does not write it.
            get => isLocalCameraOn;
            set
            {
                if (isLocalCameraOn == value) return;
                isLocalCameraOn = value;
                OnPropertyChanged(() => IsLocalCameraOn);
            }
        }

        /// <summary>
        /// 本地是否开启麦克风。
        /// </summary>
        public bool IsLocalMicOn
        {
            get => isLocalMicOn;
            set
            {
                if (isLocalMicOn == value) return;
                isLocalMicOn = value;
                OnPropertyChanged(() => IsLocalMicOn);
            }
        }

        /// <summary>
        /// 是否正在打开摄像头列表。
        /// </summary>
        public bool IsPopupCameraOpen
        {
            get => isPopupCameraOpen;
            set
            {
                if (isPopupCameraOpen == value) return;
                isPopupCameraOpen = value;
                OnPropertyChanged(() => IsPopupCameraOpen);
            }
        }

        /// <summary>
        /// 是否正在打开麦克风列表。
        /// </summary>
        public bool IsPopupMicOpen
        {
            get => isPopupMicOpen;
            set
            {
                if (isPopupMicOpen == value) return;
                isPopupMicOpen = value;
                OnPropertyChanged(() => IsPopupMicOpen);
            }
        }

        /// <summary>
        /// 本地录制
        /// </summary>
        public bool IsLocalRecordOn
        {
            // LocalRecording reads this flag to choose between the start and stop recording
            // commands.
            get => isLocalRecordOn;
            set
            {
                if (isLocalRecordOn == value) return;
                isLocalRecordOn = value;
                OnPropertyChanged(() => IsLocalRecordOn);
            }
        }

        /// <summary>
        /// 是否正在打开录制列表
        /// </summary>
        public bool IsPopupRecordOpen
        {
            get => isPopupRecordOpen;
            set
            {
                if (isPopupRecordOpen == value) return;
                isPopupRecordOpen = value;
                OnPropertyChanged(() => IsPopupRecordOpen);
            }
        }

        /// <summary>
        /// 是否正在共享
        /// </summary>
        public bool IsLocalShareScreen
        {
            // Set by TrtcAccessor_StateChanged and by the tips window restore event;
            // OnOffShareScreen reads it to choose between stopping and starting.
            get => isLocalShareScreen;
            set
            {
                if (isLocalShareScreen == value) return;
                isLocalShareScreen = value;
                OnPropertyChanged(() => IsLocalShareScreen);
            }
        }

        /// <summary>
        /// 会议通知
        /// </summary>
        public string InformsText
        {
            get => informsText;
            set
            {
                // Null and empty are different values here, so ClearInformsText after an empty
                // notice still raises notifications.
                if (string.Equals(informsText, value, StringComparison.Ordinal)) return;
                informsText = value;

                // HaveInformsText has no setter and is computed from informsText, so it must be
                // notified here whenever the text changes.
                OnPropertyChanged(() => HaveInformsText);
                OnPropertyChanged(() => InformsText);
            }
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string RocdingAddressMessage
        {
            get => rocdingAddressMessage;
            set
            {
                if (string.Equals(rocdingAddressMessage, value, StringComparison.Ordinal)) return;
                rocdingAddressMessage = value;
                OnPropertyChanged(() => RocdingAddressMessage);
            }
        }

        /// <summary>
        /// 会议通知
        /// </summary>
        public bool HaveInformsText => !String.IsNullOrEmpty(InformsText);

        /// <summary>
        /// 本地录制存放的地址
        /// </summary>
        public string ObsPushConfigPath
        {
            // Path of the helper's config.ini; SetRecordingDir reads the recording folder from it.
            get => obsPushConfigPath;
            set
            {
                if (string.Equals(obsPushConfigPath, value, StringComparison.Ordinal)) return;
                obsPushConfigPath = value;
                OnPropertyChanged(() => ObsPushConfigPath);
            }
        }

        /// <summary>
        /// 麦克风成员
        /// </summary>
        public List<TalviRix_MeetingMembersInfo> MeetingMembersInfos => httpAccessor.MeetUserMembers;
        #endregion

        #region METHOU

        /// <summary>
        /// 清除会议通知内容。
        /// </summary>
        public void ClearInformsText()
        {
            // Null makes HaveInformsText false, which hides the notice.
            InformsText = null;
        }

        public void OffOnEvenMichael(bool onOff)
        {
            // Only stores the flag; the mic-list panel and incoming EvenMichaelEnable requests
            // read it.
            IsEvenMichaelEnabled = onOff;
        }

        /// <summary>
        /// 邀请链接。
        /// </summary>
        public void Invitate()
        {
            // The invite dialog model is resolved from the Autofac scope and filled from the
            // current meeting on httpAccessor.
            var vm = lifetimeScope.Resolve<InvitateViewModel>();
            vm.MeetTitle = httpAccessor.Meeting.MeetTitle;
            vm.MeetRoomNo = httpAccessor.Meeting.MeetRoomNo;
            vm.MeetPwd = httpAccessor.Meeting.MeetPwd;
            // Joins the two times into one "start - end" text, each in its default string form.
            vm.MeetTime = $"{httpAccessor.Meeting.StartTime} - {httpAccessor.Meeting.EndTime}";
            vm.DownLoadUrl = "http://download.example/";
            // Shown modally, so this method returns only when the invite dialog closes.
            windowManager.ShowDialog(vm);
        }

        /// <summary>
        /// 本地录制
        /// </summary>
        public void LocalRecording()
        {
            // The branch follows the current flag value: true sends the start recording command
            // over UDP, false sends stop.
            if (IsLocalRecordOn)
            {
                obsDirectorAccessor.UdpSendRocding(stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PushStreamCommandID_StartRecording);
            }
            else
            {
                IsLocalRecordOn = false;
                obsDirectorAccessor.UdpSendRocding(stPushStreamMsg_Push_Req.enum_PushStreamCommandID.PushStreamCommandID_StopRecording);
            }
        }

        /// <summary>
        /// 是否显示麦克风人员选择列表
        /// </summary>
        public async void EvenMichaelPersonnel()
        {
            // When the feature is on, each call toggles the panel; when it is off, the panel is
            // always forced hidden.
            if (IsEvenMichaelEnabled)
            {
                //如果作答窗口已经显示，则隐藏作答窗口
                if (MichaelPersonnelScreenVisibility != "Hidden")
                {
                    MichaelPersonnelScreenVisibility = "Hidden";
                }
                else
                {
                    // The panel is made visible first, so it appears before the awaited list
                    // arrives; as an async void method its caller does not wait for the load.
                    MichaelPersonnelScreenVisibility = "Visible";
                    await LoadMeetingsAsync();
                }
            }
            else
            {
                MichaelPersonnelScreenVisibility = "Hidden";
            }
        }

        /// <summary>
        /// 设置本地录制存放地址。
        /// </summary>
        public void SetRecordingDir()
        {
            // Reads VideoPath from the [BASIC] section of the helper's config.ini at ObsPushConfigPath, with
            // an empty default. The shell then opens that path.
            RocdingAddressMessage = configIniHelper.ReadIniData("BASIC", "VideoPath", "", ObsPushConfigPath);
            // Process.Start with a folder path lets the shell open that folder in a file browser.
            System.Diagnostics.Process.Start(RocdingAddressMessage);
        }

        /// <summary>
        /// 设置本地录制存放地址。
        /// </summary>
        public void SetRecordingPath()
        {
        }


        #endregion

        #region Overrides

        protected override void TrtcAccessor_RemoteNetworkQuality(object sender, NetworkQualityArgs e)
        {
        }

        /// <summary>
        /// Handles websocket commands as one if/else chain in which only the first matching command
        /// runs. The two EvenMichael branches also need the chair role, so for other roles those
        /// commands match nothing and are ignored. As async void, awaited steps finish after the
        /// caller returns.
        /// </summary>
        protected override async void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
        {
            if (e.Args.Command == CustomCommand.Guest_OpenShareScreen)
            {
                // Another sharer's client asked this one to stop, so the local share ends. The
                // host's forced share depends on this.
                if (trtcAccessor.IsShareScreenOn)
                    trtcAccessor.TurnShareScreenOff();
            }
            else if (e.Args.Command == CustomCommand.Host_AllOpenShareScreen)
            {
                try
                {
                    // Share start is marshalled to the UI thread and uses this user's guid; a null
                    // User passes a null id.
                    OnUIThread(() =>
                    {
                        string myUserId = this.User?.UserGuId;
                        this.trtcAccessor.TurnShareScreen1OnIfOff(myUserId);
                    });
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // The alert is started but not awaited, so the handler goes on without waiting
                    // for it to close.
                    windowAccessor.AlertAsync("操作失败，无法开启屏幕共享");
                }
            }
            else if (e.Args.Command == CustomCommand.Mic_Off)
            {//静音当前摄像头
                // Mic and camera commands act only on this client's own devices through
                // trtcAccessor; the resulting state comes back through TrtcAccessor_StateChanged.
                trtcAccessor.TurnMic(false);
            }
            else if (e.Args.Command == CustomCommand.Mic_On)
            {//打开当前摄像头
                trtcAccessor.TurnMic(true);
            }
            else if (e.Args.Command == CustomCommand.Camera_Off)
            {//关闭摄像头
                trtcAccessor.TurnCamera(false);
            }
            else if (e.Args.Command == CustomCommand.Remove_Attendee)
            {//移除某人
                // The listed users are removed from the attendee list first; only if this user's
                // guid is among them does the room close.
                var guids = e.Args.SocketCommand.OperatingUserGuid;
                AttendeesScreen.Remove(guids);
                if (guids.Contains(httpAccessor.TalviRixUser.UserGuId))
                {
                    // Must be set before TryClose so CanClose goes straight to the base check
                    // without the leave or end dialog.
                    CloseWithoutHint = true;
                    TryClose();

                    // The alert is shown after the room is asked to close.
                    await windowAccessor.AlertAsync("您已被移出会议。");
                }
            }
            else if (e.Args.Command == CustomCommand.Rename)
            {
                // Only the first operating guid is renamed; with no guid, FirstOrDefault gives
                // null.
                var guid = e.Args.SocketCommand.OperatingUserGuid.FirstOrDefault();
                var name = e.Args.ReNameInfos.Name;

                AttendeesScreen.Rename(guid, name);
                // Video tiles are matched by MeetMembersId, the same guid used for the attendee
                // list.
                var items = LiveVideoScreen.Items.Where(i => i.Member.MeetMembersId == guid);
                if (items == null)
                    return;

                items.ForFirst(i => i.DisplayName = name);
            }
            else if (e.Args.Command == CustomCommand.ControlCameraOn)
            {//打开摄像头
                // The request is a confirm prompt, so the camera turns on only if the user agrees;
                // declining sends nothing back.
                var response = await windowAccessor.ConfirmAsync("助教请求开启摄像头。");
                if (response)
                {
                    trtcAccessor.TurnCamera(true);
                }
            }
            else if (e.Args.Command == CustomCommand.NoSpeaking)
            {//禁言
             //本地
                ChatBoxScreen.LocalNoSpeaking();
                return;
            }
            else if (e.Args.Command == CustomCommand.ChangeDirector)
            {//选择助教
                // Calls select secretary, rejoins the meeting to get fresh member info, then calls
                // select secretary again.
                await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting.MeetId);
                var meetingMemberInfo = await httpAccessor.JoinMeetingAsync(httpAccessor.Meeting);
                await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting.MeetId);

                // Only a Chair result sets the flag to true and refreshes attendees; any other
                // role leaves IsCompereOrDirector unchanged.
                if (meetingMemberInfo.GetMemberRole() == CustomMembers.Chair)
                {
                    IsCompereOrDirector = true;
                    this.AttendeesScreen.RefreshAttendeeModels();
                }
            }
            else if (e.Args.Command == CustomCommand.Microphone_BreakOn)
            {//打开单个人的麦
                trtcAccessor.TurnMic(true);
            }
            else if (e.Args.Command == CustomCommand.Microphone_BreakOff)
            {//关闭单个人的麦
                trtcAccessor.TurnMic(false);
            }
            else if (e.Args.Command == CustomCommand.EvenMichaelEnable && MeetMember.meetRole == (int)CustomMembers.Chair)
            {//打开麦克风管理
                if (IsEvenMichaelEnabled)
                {//正常打开麦克风管理
                    // With mic management on, the requester's name and phone go out as an Open
                    // notification through the event aggregator on the UI thread.
                    await eventAggregator.PublishOnUIThreadAsync(new Framework.Models.EvenMichaelNotification(e.Args.evenMichaels.EvenName, e.Args.evenMichaels.EvenPhone, Framework.Models.EvenMichaelNotification.EvenState.Open));
                }
                else
                {//没有打开麦克风就发现打开麦克风的消息
                    // With mic management off, the sender is told no with a single websocket
                    // command instead.
                    httpAccessor.WsSendSingle(e.Args.SocketCommand.SendUserGuid, CustomCommand.EvenMichaelNo);
                }
            }
            else if (e.Args.Command == CustomCommand.EvenMichaelDisable && MeetMember.meetRole == (int)CustomMembers.Chair)
            {//关闭麦克风管理
                // Close notifications are published whether or not mic management is currently
                // enabled.
                await eventAggregator.PublishOnUIThreadAsync(new Framework.Models.EvenMichaelNotification(e.Args.evenMichaels.EvenName, e.Args.evenMichaels.EvenPhone, Framework.Models.EvenMichaelNotification.EvenState.Close));
            }
        }

        /// <summary>
        /// Only local events are handled; remote state changes fall through. The work is
        /// synchronous and always returns a completed task.
        /// </summary>
        protected override Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            if (e.IsLocal)
            {
                try
                {
                    switch (e.Operate)
                    {
                        case RENRILIO.Widgets.TrtcOperateType.Camera:
                            // The flag follows the reported state rather than the requested one,
                            // so the toolbar stays correct even when the change came from a
                            // websocket command.
                            IsLocalCameraOn = e.State;

                            windowAccessor.Toast(e.State ? "摄像头已开启" : "摄像头已关闭");
                            break;
                        case RENRILIO.Widgets.TrtcOperateType.Mic:
                            IsLocalMicOn = e.State;

                            windowAccessor.Toast(e.State ? "话筒已开启" : "话筒已关闭");
                            break;
                        case RENRILIO.Widgets.TrtcOperateType.ShareScreen:
                            // Opening order on share start: countdown if enabled, then tips, then
                            // mini video, then the main window is minimized. On stop, each helper
                            // window closes only if active and the main window is restored.
                            IsLocalShareScreen = e.State;

                            if (e.State)
                            {
                                // The countdown window opens first, using the minutes Time()
                                // loaded just before sharing started.
                                if (Countdown)
                                {
                                    // The minutes are assigned before ShowWindow so the countdown
                                    // window starts from the value Time() fetched.
                                    timeCountDown.CountDownTime = CountdownTime;
                                    this.windowManager.ShowWindow(timeCountDown);
                                }

                                this.windowManager.ShowWindow(screenSharingTipsScreen);
                                this.windowManager.ShowWindow(MiniLocalVideoScreen);
                                SetWindowState(WindowState.Minimized);
                            }
                            else
                            {
                                if (this.timeCountDown.IsActive)
                                    this.timeCountDown.TryClose();
                                if (this.screenSharingTipsScreen.IsActive)
                                    this.screenSharingTipsScreen.TryClose();
                                if (this.MiniLocalVideoScreen.IsActive)
                                    this.MiniLocalVideoScreen.TryClose();
                                SetWindowState(WindowState.Normal);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Window or toast failures are logged as warnings and not passed on, so the
                    // state flags set above stay in place.
                    logger.Warn(ex);
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 启动本地推流
        /// </summary>
        public void StartObsPush()
        {
            // Both the executable and its working folder are resolved under the process working
            // directory; a missing executable only shows a toast.
            string fileName = Path.Combine(Environment.CurrentDirectory, "ObsPushs\\ObsPush\\bin\\64bit\\TalviRixObsPush.exe");
            string path = Path.Combine(Environment.CurrentDirectory, "ObsPushs\\ObsPush\\bin\\64bit");
            if (!File.Exists(fileName))
            {
                windowAccessor.Toast("推流服务启动失败，缺少文件");
                return;
            }

            // If any process named TalviRixObsPush is already running, no second helper is started.
            var processes = System.Diagnostics.Process.GetProcesses();
            // GetLength(0) of the one-dimensional process array equals its length. The name check
            // is exact and case-sensitive, while KillObsPush matches any name containing the text.
            for (int i = 0; i < processes.GetLength(0); i++)
            {
                if (processes[i].ProcessName.Equals("TalviRixObsPush"))
                    return;
            }

            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
            psi.FileName = fileName;//TalviRixObsPush.exe路径  
            psi.UseShellExecute = false;
            // The helper runs from its own bin folder, where ObsPushConfigPath points to its
            // config.ini.
            psi.WorkingDirectory = path;
            // No console window is created for the helper.
            psi.CreateNoWindow = true;
            psi.Verb = "runas";// 以管理员运行
            // The returned Process is not kept; the helper is later found again by name in
            // KillObsPush.
            System.Diagnostics.Process.Start(psi);
        }

        /// <summary>
        /// Activates the chat, attendee and video screens but not the mic-list screen, then
        /// subscribes two events that OnDeactivate removes, so each activation and deactivation
        /// pair stays balanced.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            ActivateItem(ChatBoxScreen);
            ActivateItem(AttendeesScreen);
            ActivateItem(LiveVideoScreen);
            trtcAccessor.DeviceChanged += TrtcAccessor_DeviceChanged;

            EventServer.kickedOfflineEvent += EventServer_kickedOfflineEvent;
        }

        /// <summary>
        /// Caliburn runs OnInitialize once, on first activation, so the helper start is tried once
        /// per room; OnDeactivate kills it on every deactivation.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            StartObsPush();
        }

        /// <summary>
        /// Marshalled to the UI thread. It acts only when GlobalVars.IsCasualJoinMeeting is true
        /// and does nothing otherwise.
        /// </summary>
        private void EventServer_kickedOfflineEvent() => Execute.OnUIThread(() =>
        {
            if (!GlobalVars.IsCasualJoinMeeting)
                return;

            // Set before the dialog so the later TryClose skips the leave or end prompt.
            CloseWithoutHint = true;
            var vm = IoC.Get<KickedOfflineViewModel>();
            // Only choosing to continue opens a new login window and then closes this room.
            vm.SubmitContinue += () =>
            {
                var newLoginWindow = IoC.Get<TalviRix.Client.Views.Logins.LoginViewModel>();
                windowManager.ShowWindow(newLoginWindow);
                TryClose();
            };
            windowManager.ShowDialog(vm);
        });

        /// <summary>
        /// Fetches the link-mic entries for the current MeetId and replaces the mic-list screen's
        /// data; called on view load and whenever the panel is shown.
        /// </summary>
        public async Task LoadMeetingsAsync()

        {
            var value = await httpAccessor.SelectLinkTheMicMeetingsAsync(httpAccessor.Meeting.MeetId);
            MichaelPersonnelScreen.EvenMichaelInfos = value;
        }

        /// <summary>
        /// Device lists are filled synchronously before the mic list is awaited, so the device
        /// pickers are ready even if the network call is slow or fails.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            TryLoad();


            await LoadMeetingsAsync();
        }

        /// <summary>
        /// 获取以前设备列表
        /// </summary>
        private void TryLoad()
        {
            // Rebuilds both device lists from the TRTC device manager. Unlike the Refresh methods
            // it adds no placeholder for zero devices. Any exception, including one from a null
            // Trtc, is logged and leaves the lists as far as they were filled.
            try
            {
                // Cleared first so positions match the collection index. Example: three mics whose
                // current PID equals the second entry's PID gives SelectedMicIndex 1.
                MicDevices.Clear();
                //麦克风
                ITRTCDeviceCollection collection = this.trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeMic);
                var DeviceId = this.trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic).getDevicePID();

                for (UInt32 i = 0; i < collection.getCount(); i++)
                {
                    var guid = collection.getDevicePID(i);
                    var deviceName = collection.getDeviceName(i);
                    KeyValuePair<string, string> option = new KeyValuePair<string, string>(guid, deviceName);
                    MicDevices.Add(option);
                    if (DeviceId == guid)
                    {//当前设备
                        // Converts the unsigned loop index to int; a PID that matches no entry
                        // leaves the previous index in place.
                        SelectedMicIndex = Convert.ToInt32(i);
                    }
                }

                CameraDevices.Clear();
                //摄像头
                var cameraCollection = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeCamera);
                // The current camera's PID is compared with each listed PID the same way as for
                // mics.
                var videoId = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera).getDevicePID();
                for (UInt32 i = 0; i < cameraCollection.getCount(); i++)
                {
                    var guid = cameraCollection.getDevicePID(i);
                    var deviceName = cameraCollection.getDeviceName(i);
                    KeyValuePair<string, string> option = new KeyValuePair<string, string>(guid, deviceName);
                    CameraDevices.Add(option);
                    if (videoId == guid)
                    {//当前设备
                        SelectedCameraIndex = Convert.ToInt32(i);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "获取设备列表失败。");
                return;
            }
        }

        /// <summary>
        /// 麦克风开/关
        /// </summary>
        /// <param name="turnOn"></param>
        public void OffOnMic(bool turnOn)
        {
            // Exceptions from TRTC are only logged; IsLocalMicOn is not changed here but by the
            // state-changed event.
            try
            {
                trtcAccessor.TurnMic(turnOn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 摄像头 开/关
        /// </summary>
        /// <param name="turnOn"></param>
        public void OffOnCamera(bool turnOn)
        {
            try
            {
                trtcAccessor.TurnCamera(turnOn);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 设置音频和视频设备
        /// </summary>
        public void SetVideoOrAudio()
        {
            // Modeless, so the settings window can stay open beside the room.
            windowManager.ShowWindow(VideoOrAudioSettingScreen);
        }

        /// <summary>
        /// 更换麦克风
        /// </summary>
        /// <param name="mic"></param>
        public void MicDeviceChanged(KeyValuePair<string, string> mic)
        {
            try
            {
                // onOff is the inverse of the mic state. Example: mic on gives onOff false, so the
                // mic is turned off, switched and turned back on. Mic off gives true, so only the
                // device is switched and it stays off.
                bool onOff = !trtcAccessor.IsMicOn;

                if (onOff == false)//如果是开启状态 则关闭
                {//专门的关闭逻辑
                    trtcAccessor.TurnMic(false);
                }
                // The device is switched by PID (the pair key), and the display name is passed to
                // trtcAccessor's change hook.
                this.trtcAccessor.Trtc.getDeviceManager().setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic, mic.Key);
                this.trtcAccessor.OnMicDeviceChange(mic.Value);
                if (onOff == false)//如果是关闭状态 则启动
                {
                    trtcAccessor.TurnMic(true);
                }
                // IndexOf compares both key and value of the pair, so a pair not in MicDevices
                // gives -1; the popup is closed afterwards.
                SelectedMicIndex = MicDevices.IndexOf(mic);
                IsPopupMicOpen = false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 更换摄像机
        /// </summary>
        /// <param name="camera"></param>
        public void CameraDeviceChanged(KeyValuePair<string, string> camera)
        {
            try
            {
                // Same off, switch, on sequence as MicDeviceChanged, applied to the camera.
                bool onOff = !trtcAccessor.IsCameraOn;

                if (onOff == false)//如果是开启状态 则关闭
                {//专门的关闭逻辑
                    trtcAccessor.TurnCamera(false);
                }
                this.trtcAccessor.Trtc.getDeviceManager().setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera, camera.Key);
                this.trtcAccessor.OnCameraDeviceChange(camera.Value);
                if (onOff == false)//如果是关闭状态 则启动
                {
                    trtcAccessor.TurnCamera(true);
                }
                // Gives -1 if the chosen pair is not in CameraDevices.
                SelectedCameraIndex = CameraDevices.IndexOf(camera);
                IsPopupCameraOpen = false;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// 设备选择发送变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrtcAccessor_DeviceChanged(object sender, RENRILIO.Widgets.TRTVedioSetting e)
        {
            // Only mic and camera changes rebuild a list; other device types are ignored.
            if (e.type == TRTCDeviceType.TRTCDeviceTypeMic)
            {
                RefreshMicDeviceList();
            }
            else if (e.type == TRTCDeviceType.TRTCDeviceTypeCamera)
            {
                RefreshCameraDeviceList();
            }
        }

        private void RefreshCameraDeviceList()
        {
            try
            {
                // With no TRTC instance the existing list is left untouched.
                if (trtcAccessor.Trtc == null) return;

                CameraDevices.Clear();
                var cameraCollection = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeCamera);
                var videoId = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera).getDevicePID();
                // With no cameras the list gets one default pair whose key and value are null, so
                // it is never empty and index 0 stays valid for the picker.
                if (cameraCollection.getCount() == 0)
                {
                    CameraDevices.Add(new KeyValuePair<string, string>());
                    SelectedCameraIndex = 0;
                    return;
                }
                for (UInt32 i = 0; i < cameraCollection.getCount(); i++)
                {
                    var guid = cameraCollection.getDevicePID(i);
                    var deviceName = cameraCollection.getDeviceName(i);
                    KeyValuePair<string, string> option = new KeyValuePair<string, string>(guid, deviceName);
                    CameraDevices.Add(option);
                    if (videoId == guid)
                    {//当前设备
                        SelectedCameraIndex = Convert.ToInt32(i);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "获取设备列表失败。");
                return;
            }

        }

        private void RefreshMicDeviceList()
        {
            try
            {
                if (trtcAccessor.Trtc == null) return;

                MicDevices.Clear();
                //麦克风
                ITRTCDeviceCollection collection = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeMic);
                var DeviceId = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic).getDevicePID();


                // Same placeholder rule as the camera list: zero mics gives one default pair at
                // index 0.
                if (collection.getCount() == 0)
                {
                    MicDevices.Add(new KeyValuePair<string, string>());
                    SelectedMicIndex = 0;
                    return;
                }
                for (UInt32 i = 0; i < collection.getCount(); i++)
                {
                    var guid = collection.getDevicePID(i);
                    var deviceName = collection.getDeviceName(i);
                    KeyValuePair<string, string> option = new KeyValuePair<string, string>(guid, deviceName);
                    MicDevices.Add(option);
                    if (DeviceId == guid)
                    {//当前设备
                        SelectedMicIndex = Convert.ToInt32(i);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "获取设备列表失败。");
                return;
            }

        }

        /// <summary>
        /// 获取当前会议是否开启倒计时
        /// </summary>
        /// <returns></returns>
        public async Task Time()
        {
            // Overwrites the default countdown flag and minutes with the meeting's settings;
            // OnOffShareScreen awaits this before starting a share so TrtcAccessor_StateChanged
            // uses fresh values.
            var talviRix_CountDown = await httpAccessor.SelectCountDownAsync();

            //判断当前会议是否开启倒计时
            Countdown = talviRix_CountDown.CountDown;
            //当前倒计时多长时间
            CountdownTime = talviRix_CountDown.CountDownTime;
        }

        /// <summary>
        /// 开/关 屏幕共享
        /// </summary>
        /// <returns></returns>
        public async Task OnOffShareScreen()
        {
            // If already sharing, this stops the share and closes any active helper windows, then
            // returns; the IsActive checks prevent closing a window twice when the state-changed
            // handler also closes them.
            if (IsLocalShareScreen)
            {
                this.trtcAccessor.TurnShareScreenOff();

                if (this.timeCountDown.IsActive)
                    this.timeCountDown.TryClose();
                if (this.screenSharingTipsScreen.IsActive)
                    this.screenSharingTipsScreen.TryClose();
                if (this.MiniLocalVideoScreen.IsActive)
                    this.MiniLocalVideoScreen.TryClose();
                return;
            }

            //打开屏幕共享
            GlobalVars.CanUninitVideo = false;
            // TRTC may report a share that IsLocalShareScreen has not caught up with yet; in that
            // case nothing new starts.
            if (trtcAccessor.IsShareScreenOn)
            {
                logger.Debug("本地已经开启屏幕共享，嘉宾邀请即将忽略。");
                return;
            }

            //判断当前会议是否开启倒计时
            await Time();

            // An empty sub-stream user means no one is sharing, so this user starts at once.
            string subUser = trtcAccessor.SubStreamUserId;
            if (string.IsNullOrEmpty(subUser))
            {
                //开启
                string myUserId = this.httpAccessor.TalviRixUser?.UserGuId;
                this.trtcAccessor.TurnShareScreen1OnIfOff(myUserId);
            }
            else
            {
                //询问是否强制开启
                if (IsCompereOrDirector)
                {
                    // Only a host or director may take over: the current sharer is sent
                    // Guest_OpenShareScreen, whose handler stops its share, and after a 3000 ms
                    // wait this user's share starts. Other roles only see an alert.
                    bool openShareOr = await windowAccessor.ConfirmAsync("已有嘉宾开启屏幕共享，是否继续开启？");
                    if (openShareOr)
                    {
                        httpAccessor.WsSendSingle(subUser, CustomCommand.Guest_OpenShareScreen);
                        await Task.Delay(3000);
                        string myUserId = this.httpAccessor.TalviRixUser?.UserGuId;
                        this.trtcAccessor.TurnShareScreen1OnIfOff(myUserId);
                    }
                }
                else
                {
                    await windowAccessor.AlertAsync("已有嘉宾开启屏幕共享。");
                }
            }

        }
        #endregion

        public void SetWindowState(WindowState windowState)
        {
            // Needs LbView, which is null until OnViewAttached has received a LiveBroadcastView.
            LbView.WindowState = windowState;
        }

        public override void CanClose(Action<bool> callback)
        {
            // CloseWithoutHint skips the dialog, as used by removal from the meeting and by being
            // kicked offline.
            if (CloseWithoutHint)
            {
                base.CanClose(callback);
            }
            else
            {
                // The dialog is built with IsCompereOrDirector, so directors get the same close
                // choices as hosts.
                var vm = ConstructeCloseWindow();

                vm.SubmitAction += v =>
                {
                    bool isAllowClose;
                    switch (v)
                    {
                        case CloseLiveBroadcast.Cancel:
                            isAllowClose = false;
                            break;
                        case CloseLiveBroadcast.LeaveMeeting:
                            isAllowClose = true;
                            break;
                        case CloseLiveBroadcast.EndMeeting:
                            isAllowClose = true;
                            break;
                        default:
                            isAllowClose = false;
                            break;
                    }

                    // Cancel and unknown choices keep the room open. Leaving and ending both allow
                    // the close, and leave the meeting's IM group.
                    if (isAllowClose)
                        TImSdk.TImSdkService.GetInstance.TIMGroupQuit(Meeting.IMGroupId);
                    // The close decision reaches Caliburn only through this callback, which runs
                    // when the dialog submits a choice.
                    callback(isAllowClose);
                };
                windowManager.ShowDialog(vm);
            }
        }

        /// <summary>
        /// 关闭会议。
        /// </summary>
        public void CloseMeeting()
        {
            // Goes through CanClose, so the leave or end dialog appears unless CloseWithoutHint is
            // set.
            TryClose();
        }

        /// <summary>
        /// Runs on every deactivation: closes active helper windows, removes the OnActivate
        /// subscriptions, kills the push helper and calls the base last.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (this.timeCountDown.IsActive)
                this.timeCountDown.TryClose();
            if (this.screenSharingTipsScreen.IsActive)
                this.screenSharingTipsScreen.TryClose();
            if (this.MiniLocalVideoScreen.IsActive)
                this.MiniLocalVideoScreen.TryClose();
            // Removes the handlers added in OnActivate, so reactivating does not hook them twice.
            trtcAccessor.DeviceChanged -= TrtcAccessor_DeviceChanged;
            EventServer.kickedOfflineEvent -= EventServer_kickedOfflineEvent;
            // The notice handler, subscribed at construction, is dropped when the room closes.
            if (close)
                EventServer.sendIM_MessageGroupSystemMsgEvent -= this.EventServer_sendIM_MessageGroupSystemMsgEvent;
            //kill掉本地推流
            this.KillObsPush();
            base.OnDeactivate(close);
        }

        /// <summary>
        /// The match is broader than StartObsPush's exact name check: any process name containing
        /// the text is killed.
        /// </summary>
        private void KillObsPush()
        {
            try
            {
                // Every process whose name contains TalviRixObsPush is killed. One failure stops
                // the rest and is only logged.
                System.Diagnostics.Process.GetProcesses()
                        .Where(dd => dd.ProcessName.Contains("TalviRixObsPush"))
                        .ToList().ForEach(dd => dd.Kill());
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        #region 弹窗有边阴影 相关处理

        private LiveBroadcastView LbView
        {
            get => lbView;
            set
            {
                if (Equals(lbView, value)) return;
                lbView = value;
                OnPropertyChanged(() => LbView);
            }
        }
        /// <summary>
        /// Captures the view only when it is a LiveBroadcastView; SetWindowState then works on that
        /// window.
        /// </summary>
        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            if (view is LiveBroadcastView liveBroadcastView)
            {
                LbView = liveBroadcastView;
            }
        }

        #endregion

        /// <summary>
        /// Autofac fills the dialog's isCompere constructor parameter by name with the current
        /// host-or-director flag.
        /// </summary>
        private CloseLiveBroadcastViewModel ConstructeCloseWindow()
        {
            return lifetimeScope.Resolve<CloseLiveBroadcastViewModel>(
                 new NamedParameter("isCompere", IsCompereOrDirector)
                 );
        }

        /// <summary>
        /// Finds the first Director member before the page check. Turning back happens only when
        /// PageIndex is above 0: PageNext becomes -1, PageIndex is decremented before TurnPage gets
        /// it, and the new page's member ids are sent to the director if one exists. Example:
        /// PageIndex 2 becomes TurnPage(1, -1).
        /// </summary>
        public void PrePage()
        {
            var director = MeetingMembersInfos.Where(x => x.meetRole == (int)CustomMembers.Director).FirstOrDefault();
            if (LiveVideoScreen.PageIndex > 0)
            {
                LiveVideoScreen.PageNext = -1;
                var list = this.LiveVideoScreen.TurnPage(--LiveVideoScreen.PageIndex, LiveVideoScreen.PageNext);
                var memberIds = list.Select(x => x.Member.MeetMembersId).ToList();
                if (director != null)
                {
                    this.httpAccessor.WsSendPageSingle(director.MeetMembersId, CustomCommand.Page, memberIds);
                }
            }
        }

        public void NextPage()
        {

            var director = MeetingMembersInfos.Where(x => x.meetRole == (int)CustomMembers.Director).FirstOrDefault();
            // The last page index is ceil(count / size) - 1. Example: 10 members with PageSize 4
            // gives ceil(2.5) - 1 = 2, so PageIndex 1 moves to TurnPage(2, 1) and PageIndex 2
            // stays put.
            Boolean canWeNext = LiveVideoScreen.PageIndex < Math.Ceiling((Double)LiveVideoScreen.RoomMembers.Count / LiveVideoScreen.PageSize) - 1;
            if (canWeNext)
            {
                LiveVideoScreen.PageNext = 1;
                var list = this.LiveVideoScreen.TurnPage(++LiveVideoScreen.PageIndex, LiveVideoScreen.PageNext);
                var memberIds = list.Select(x => x.Member.MeetMembersId).ToList();
                if (director != null)
                {
                    // As with PrePage, the director receives the ids of the newly shown members,
                    // and nothing is sent when there is no director.
                    this.httpAccessor.WsSendPageSingle(director.MeetMembersId, CustomCommand.Page, memberIds);
                }
            }
        }
    }

}
