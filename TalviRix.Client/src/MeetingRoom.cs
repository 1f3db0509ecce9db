/*
 * Base for meeting windows that joins a TRTC video room and the server websocket, passes their
 * events to subclasses and leaves both on close. The constructor pulls the accessors from the
 * Autofac scope; OnActivate hooks the TRTC, websocket and event-aggregator handlers, and
 * OnDeactivate unhooks them, leaving the meeting when the screen is closing. Room entry runs once
 * the view is loaded, in this order: user and meeting checks, TRTC entry, websocket open, then the
 * IM group name card. Any failure there is logged, shown in an alert and closes the window with
 * CloseWithoutHint set.
 */
using Autofac;
using Caliburn.Micro;
using RENRILIO.Widgets;
using TalviRix.Client.Accessors;
using TalviRix.Client.ViewModels;
using MeldaVex.DapperFramework.Entity;
using SunTaiLibrary;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using MeldaVex.DapperFramework.IMEntity;
using TalviRix.Elder;
using TalviRix.Framework.Models.Messenger;
using TalviRix.Client.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalviRix.Client
{
    public abstract class MeetingRoom : Conductor<IScreen>.Collection.AllActive, IHandle<MessageShow>
    {
        protected readonly WindowAccessor windowAccessor;
        protected readonly HttpAccessor httpAccessor;
        protected readonly TrtcAccessor trtcAccessor;
        protected readonly ILifetimeScope lifetimeScope;
        protected readonly IEventAggregator eventAggregator;
        public readonly ObsDirectorAccessor obsDirectorAccessor;

        public MeetingRoom(ILifetimeScope lifetimeScope)
        {
            this.windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
            this.httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            this.trtcAccessor = lifetimeScope.Resolve<TrtcAccessor>();
            this.eventAggregator = lifetimeScope.Resolve<IEventAggregator>();
            this.obsDirectorAccessor = lifetimeScope.Resolve<ObsDirectorAccessor>();
            // DisplayName is null when no meeting has been loaded yet; it is read once here and
            // not refreshed later.
            DisplayName = httpAccessor.Meeting?.MeetTitle;
            this.lifetimeScope = lifetimeScope;
        }

        public virtual bool CloseWithoutHint
        {
            get => closeWithoutHint;
            set { if (closeWithoutHint == value) return; closeWithoutHint = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(CloseWithoutHint))); }
        }

        public TalviRix_Meeting Meeting => httpAccessor.Meeting;

        public TalviRix_User User => httpAccessor.TalviRixUser;

        public TalviRix_MeetingMembersInfo MeetMember => httpAccessor.MeetMember;

        protected async Task TryIntoMeetingAsync()
        {
            try
            {
                if (User == null) throw new ArgumentNullException(nameof(Meeting), "未获取到用户信息，可能未登录。");
                if (Meeting == null) throw new ArgumentNullException(nameof(Meeting), "未获取到会议信息，可能未登录。");
                // A room number of 0 after the cast is rejected below, as is a null or empty user
                // id, before any network call is made.
                var roomId = (uint)Meeting.MeetRoomNo;
                var userId = User.UserGuId;
                if (roomId == 0) throw new ArgumentException("视频会议房间标识不能为0。", nameof(roomId));
                if (string.IsNullOrEmpty(userId)) throw new ArgumentException("用户标识不能为空。", nameof(userId));

                // TRTC entry must succeed before the websocket opens; a false result becomes an
                // exception so the catch block handles it like any other failure.
                var trtcOk = await trtcAccessor.EnterRoomAsync(roomId, userId, (CustomMembers)httpAccessor.MeetMember.meetRole);
                if (!trtcOk)
                    throw new Exception("TRTC登录失败。");
                await httpAccessor.OpenWsClientAsync();

                // Sent last, after both connections succeeded; it sets the member's meetName as
                // this user's card in the meeting's IM group.
                TalviRix_IM_SetGroupNameCard NameCard = new TalviRix_IM_SetGroupNameCard
                {
                    GroupId = httpAccessor.Meeting.IMGroupId,
                    Member_Account = httpAccessor.TalviRixUser.UserGuId,
                    NameCard = httpAccessor.MeetMember.meetName
                };
                await httpAccessor.GroupNameCardAsync(NameCard);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                await windowAccessor.AlertAsync("进入会议失败。" + ex.Message, "", MessageBoxImage.None);
                // CloseWithoutHint is set before TryClose so anything reading it during the close
                // already sees true; the close then leads to OnDeactivate(true), which calls
                // ExitMeeting to undo whichever steps had succeeded.
                CloseWithoutHint = true;
                TryClose();
            }
        }

        protected void ExitMeeting()
        {
            // Each teardown step has its own try so a failed TRTC exit still lets the websocket
            // close; errors are only logged, never rethrown.
            try
            {
                trtcAccessor.ExitRoom();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            try
            {
                httpAccessor.CloseWsClient();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        protected virtual async Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            try
            {
                // Only off-transitions act: a camera turning off removes the user's big stream
                // from every render target, a screen share turning off removes the sub stream, and
                // mic changes or on-states do nothing here.
                if (!e.State)
                {
                    if (e.Operate == TrtcOperateType.Camera)
                    {
                        trtcAccessor.RenderCenter.LeaveAll(e.UserId, ManageLiteAV.TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                    }
                    else if (e.Operate == TrtcOperateType.ShareScreen)
                    {
                        trtcAccessor.RenderCenter.LeaveAll(e.UserId, ManageLiteAV.TRTCVideoStreamType.TRTCVideoStreamTypeSub);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // Awaiting a completed task keeps the async signature that subclass overrides share,
            // without doing any real waiting.
            await Task.CompletedTask;
        }
        protected virtual async Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs e)
        {
            await Task.CompletedTask;
        }

        protected abstract void TrtcAccessor_RemoteNetworkQuality(object sender, NetworkQualityArgs e);

        protected abstract void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e);

        protected override async void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // OnViewLoaded is async void, so TryIntoMeetingAsync catching its own exceptions keeps
            // failures from escaping to the dispatcher.
            await TryIntoMeetingAsync();
        }
        protected override void OnActivate()
        {
            // Pairs with the detaching in OnDeactivate, so each activate/deactivate cycle adds and
            // removes the same four handlers and the aggregator subscription.
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom += TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.RemoteNetworkQuality += TrtcAccessor_RemoteNetworkQuality;
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;
            eventAggregator.Subscribe(this);
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom -= TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.RemoteNetworkQuality -= TrtcAccessor_RemoteNetworkQuality;
            httpAccessor.WsMessageReceived -= HttpAccessor_WsMessageReceived;
            eventAggregator.Unsubscribe(this);
            // A plain deactivation keeps the room and websocket open; only a close leaves the
            // meeting.
            if (close)
            {
                ExitMeeting();
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// A notice from the room's panels (e.g. the chat box's empty-input warning) is shown as a
        /// toast; its ContinueWith, when given, runs once the toast is up.
        /// </summary>
        public void Handle(MessageShow message)
        {
            windowAccessor.Toast(message.Content, message.Caption);
            message.ContinueWith?.Invoke();
        }

        public override void TryClose(bool? dialogResult = null)
        {
            base.TryClose(dialogResult);
        }

        private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool closeWithoutHint;
    }
}
