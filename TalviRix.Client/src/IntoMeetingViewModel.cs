/*
 * Drives the home screen shown after login. It fills two bindable lists from HttpAccessor, and
 * gates the create and settings actions on the user's PowerGroup and AuthorizationId. It also
 * opens a room window whose type depends on the member role returned by the join call, keeping
 * that room in meetRoom so a second entry is refused. Logout and the kicked-offline event both
 * close any active room, show the login window and close this screen. Activation subscribes to
 * EventServer.kickedOfflineEvent and loads the lists, and deactivation unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Views.Logins;
using TalviRix.Framework.Interface;
using MeldaVex.DapperFramework.Entity;
using NLog;

namespace TalviRix.Client
{
    public class IntoMeetingViewModel : Screen
    {
        readonly IWindowManager windowManager;
        readonly HttpAccessor httpAccessor;
        readonly JoinMeetingViewModel joinMeetingScreen;
        readonly CreateMeetingViewModel createMeetingScreen;
        readonly TrtcAccessor trtcAccessor;
        readonly WindowAccessor windowAccessor;
        readonly AddMeetingMembersSetingViewModel addMeetingMembersSetingViewModel;
        /// <summary>
        /// Room window most recently opened by IntoMeeting, null until the first entry; its
        /// IsActive tells IntoMeeting, Logout and the kicked-offline handler whether the user is
        /// still in a room.
        /// </summary>
        MeetingRoom meetRoom;
        public IntoMeetingViewModel(IWindowManager windowManager, 
            HttpAccessor httpAccessor,
            JoinMeetingViewModel joinMeetingScreen,
            CreateMeetingViewModel createMeetingScreen,
            KickedOfflineViewModel kickedOfflineScreen,
            TrtcAccessor trtcAccessor,
            WindowAccessor windowAccessor,
            AddMeetingMembersSetingViewModel addMeetingMembersSetingViewModel)
        {
            this.windowManager = windowManager;
            this.httpAccessor = httpAccessor;
            this.joinMeetingScreen = joinMeetingScreen;
            this.createMeetingScreen = createMeetingScreen;
            this.trtcAccessor = trtcAccessor;
            this.windowAccessor = windowAccessor;
            this.addMeetingMembersSetingViewModel = addMeetingMembersSetingViewModel;

            // Gives the create-meeting screen a reference back to this view model.
            this.createMeetingScreen.IntoMeetingScreen = this;
        }

        bool canIntoMeeting = true;
        /// <summary>
        /// By Caliburn.Micro's Can-prefix convention this governs the IntoMeeting action; it is
        /// false from the moment a room window opens until that room deactivates.
        /// </summary>
        public bool CanIntoMeeting
        {
            get => this.canIntoMeeting;
            private set
            {
                if (this.canIntoMeeting == value)
                    return;
                this.canIntoMeeting = value;
                this.OnPropertyChanged(nameof(CanIntoMeeting));
            }
        }

        TalviRix_User user;
        /// <summary>
        /// Copied from httpAccessor.TalviRixUser on every activation; CreateMeeting and
        /// MeetingSeting read its role, authorization and id.
        /// </summary>
        public TalviRix_User User
        {
            get => this.user;
            private set
            {
                if (object.Equals(this.user, value))
                    return;
                this.user = value;
                this.OnPropertyChanged(nameof(User));
            }
        }

        BindableCollection<TalviRix_Meeting> myMeetings = new BindableCollection<TalviRix_Meeting>();

        /// <summary>
        /// LoadMeetingsAsync empties and refills this same instance in place, and
        /// BindableCollection reports those changes to bindings without going through this setter.
        /// </summary>
        public BindableCollection<TalviRix_Meeting> MyMeetings
        {
            get => this.myMeetings;
            private set
            {
                if (object.Equals(this.MyMeetings, value))
                    return;
                this.myMeetings = value;
                this.OnPropertyChanged(nameof(MyMeetings));
            }
        }


        BindableCollection<TalviRix_Meeting> meetingHistory = new BindableCollection<TalviRix_Meeting>();

        public BindableCollection<TalviRix_Meeting> MeetingHistory
        {
            get => this.meetingHistory;
            private set
            {
                if (object.Equals(this.MeetingHistory, value))
                    return;
                this.meetingHistory = value;
                this.OnPropertyChanged(nameof(MeetingHistory));
            }
        }

        static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Loads the two lists one after the other; any exception is logged and swallowed, so
        /// callers such as OnActivate and MeetingSeting never see a failed load.
        /// </summary>
        public async Task LoadMeetingsAsync()
        {
            try
            {
                logger.Debug("开始加载我的会议列表。user = {0}", User?.NickName);

                // Cleared before the request, so a failed request leaves the list empty rather
                // than showing stale meetings.
                MyMeetings.Clear();
                var meetings = await this.httpAccessor.MyMettingsAsync();
                MyMeetings.AddRange(meetings);

                logger.Debug("完成加载我的会议列表。count = {0}", meetings.Length);

                // Reached only when the first request succeeded; if it threw, the history list
                // keeps its previous contents.
                MeetingHistory.Clear();

                var hMeetings = await this.httpAccessor.MeetingHistoryAsync();

                MeetingHistory.AddRange(hMeetings);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "获取首页会议列表失败。");
            }
        }

        public async Task NewMeeting()
        {
            await this.windowAccessor.AlertAsync("开通新会议请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);
        }

        public void JoinMeeting()
        {
            windowManager.ShowWindow(this.joinMeetingScreen);
        }

        public async Task CreateMeeting()
        {
            // Only an Administrator whose authorization is not Expired gets the create window; an
            // expired administrator and every other role get an alert instead.
            if (User.PowerGroup == TalviRixManageUserType.Administrator)
            {
                if (User.AuthorizationId == TalviRixUserAuthorizationStatus.Expired)
                {
                    await this.windowAccessor.AlertAsync("账户已到期，续费请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);
                    return;
                }
                windowManager.ShowWindow(this.createMeetingScreen);
            }
            else
            {

                await this.windowAccessor.AlertAsync("开通预约会议请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);

            }
        }

        /// <summary>
        /// Returns at once for a null meeting and refuses a meeting whose authorization is Expired.
        /// Otherwise the server calls run first, then the room window is chosen and opened. Any
        /// exception from these steps is shown in an alert and logged as a warning.
        /// </summary>
        public async Task IntoMeeting(TalviRix_Meeting meeting)
        {
            if (meeting == null)
                return;
            try
            {
                if (meeting.AuthorizationId == TalviRixUserAuthorizationStatus.Expired)
                {
                    await this.windowAccessor.AlertAsync("创建会议的账户已到期，续费请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);
                    return;
                }

                // MeetSelectSecretaryAsync is awaited before JoinMeetingAsync, whose result
                // supplies the member role used below.
                await this.httpAccessor.MeetSelectSecretaryAsync(meeting.MeetId);

                TalviRix_MeetingMembersInfo info = await this.httpAccessor.JoinMeetingAsync(meeting);

                // While a room is still active the user is told they are already in a room, and no
                // second window opens.
                if (this.meetRoom is not null && this.meetRoom.IsActive)
                {
                    MessageWindow window = new MessageWindow();
                    window.Show("您已进入会议房间");
                    return;
                }

                // Announcer members get DirectorCenterViewModel; every other role falls through to
                // LiveBroadcastViewModel.
                Screen screen =
                    info.GetMemberRole() switch
                    {
                        CustomMembers.Announcer => IoC.Get<DirectorCenterViewModel>(),
                        _ => IoC.Get<LiveBroadcastViewModel>()
                    };
                this.meetRoom = screen as MeetingRoom;
                // Pairs with SetCanIntoMeeting(false) below: the action is re-enabled once this
                // room deactivates.
                this.meetRoom.Deactivated += (s, e) => SetCanIntoMeeting(true);
                windowManager.ShowWindow(screen);

                SetCanIntoMeeting(false);
            }
            catch (Exception ex)
            {

                await this.windowAccessor.AlertAsync(ex.Message, "", MessageBoxImage.None);
                logger.Warn(ex, "进入会议异常。");
            }
          
        }

        public async Task MeetingSeting(TalviRix_Meeting meeting)
        {
            
            // Settings open only for an Administrator who owns the meeting (its UserGuid equals
            // the user's UserGuId) and whose authorization is not Expired.
            if (User.PowerGroup == TalviRixManageUserType.Administrator && meeting.UserGuid == User.UserGuId)
            {
                if (User.AuthorizationId == TalviRixUserAuthorizationStatus.Expired)
                {                
                    await this.windowAccessor.AlertAsync("账户已到期，续费请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);
                    return;
                }
                addMeetingMembersSetingViewModel.talviRix_Meeting = meeting;
                // ShowDialog is modal, so the reload below runs only after the settings dialog
                // closes.
                windowManager.ShowDialog(addMeetingMembersSetingViewModel);

                await LoadMeetingsAsync();
            }
            else
            {
                await this.windowAccessor.AlertAsync("开通会议设置请联系管理员！\r\n电话：12300000000", "", MessageBoxImage.None);
            }
        }

        public async Task Logout()
        {
            // Captured before the confirmation so the prompt text and the later close step agree
            // on whether a room was open.
            bool IsMeetRoomActive = meetRoom?.IsActive ?? false;
            bool result = await this.windowAccessor.ConfirmAsync(IsMeetRoomActive ? "您已在会议房间，注销登录会直接退出会议" : "请确定是否注销登录", "", MessageBoxImage.None);


            if (result)
            {


                if (IsMeetRoomActive)
                {
                    // CloseWithoutHint is set before TryClose so the room closes as part of
                    // logout.
                    this.meetRoom.CloseWithoutHint = true;
                    this.meetRoom.TryClose();
                }


                LoginViewModel screen = IoC.Get<LoginViewModel>();
                windowManager.ShowWindow(screen);

                TryClose();
            }
        }

        public void ManageSeeting()
        {
        }

        void SetCanIntoMeeting(bool value)
        {
            this.CanIntoMeeting = value;
        }

        /// <summary>
        /// ConditionalAttribute removes every call to this method from builds where the DEV symbol
        /// is not defined.
        /// </summary>
        [Conditional("DEV")]
        void DevAutoEnterMeeting()
        {
            if (Bag.AutoEnterMeeting)
            {
                this.MyMeetings.ForFirst(dd => this.IntoMeeting(dd));
            }
        }
        /// <summary>
        /// Subscribes first, then refreshes User before loading so the load log and role checks use
        /// the current account. LoadMeetingsAsync catches its own exceptions, so none reach this
        /// async void method from the load.
        /// </summary>
        protected override async void OnActivate()
        {

            EventServer.kickedOfflineEvent += this.EventServer_kickedOfflineEvent;
            base.OnActivate();
            User = this.httpAccessor.TalviRixUser;
            await LoadMeetingsAsync();
        }

        /// <summary>
        /// Runs the dialog work through Execute.OnUIThread so the windows are created on the UI
        /// thread, whichever thread raised the event.
        /// </summary>
        private void EventServer_kickedOfflineEvent() => Execute.OnUIThread(() =>
        {
            KickedOfflineViewModel kickedOfflineScreen = IoC.Get<KickedOfflineViewModel>();
            // The += reads SubmitContinue and stores the combined delegate back through its
            // setter. It runs when the user submits the modal dialog and repeats Logout's teardown
            // without a confirmation.
            kickedOfflineScreen.SubmitContinue += () =>
            {
                bool IsMeetRoomActive = meetRoom?.IsActive ?? false;
                if (IsMeetRoomActive)
                {
                    this.meetRoom.CloseWithoutHint = true;
                    this.meetRoom.TryClose();
                }

                LoginViewModel screen = IoC.Get<LoginViewModel>();
                windowManager.ShowWindow(screen);
                TryClose();
            };
            windowManager.ShowDialog(kickedOfflineScreen);
        });

        /// <summary>
        /// Undoes OnActivate's subscription, so an inactive screen ignores kicked-offline events
        /// and reactivation does not attach the handler twice.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            EventServer.kickedOfflineEvent -= this.EventServer_kickedOfflineEvent;
            base.OnDeactivate(close);
        }
    }


}
