/*
 * Keeps the attendee list of a live meeting room in step with TRTC room events and WebSocket
 * commands, and sends the host's actions (mic, camera, rename, remove, assign, move to top) out
 * through HttpAccessor. Remote entries come from HttpAccessor.MeetUserMembers and the local entry
 * from HttpAccessor.MeetMember. Display order is a linked chain: each attendee's MeetOrder holds
 * the MemberId of the one before it, the top has an empty string, and null means unordered.
 * OrderIndex is recomputed from that chain. The room and socket handlers are attached in
 * OnActivate and detached in OnDeactivate. IsCompereOrDirector, the local role, decides which
 * remote entries get CanOperate.
 */
#region Using Directives

using Autofac;

using Caliburn.Micro;

using RENRILIO.Widgets;

using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Models;

using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using MeldaVex.DapperFramework.Users;

using NLog;

using SuperSocket.ClientEngine;

using SunTaiLibrary;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace TalviRix.Client
{
    public class AttendeesViewModel : Screen, IHandle<Framework.Models.RenameNotification>, IHandle
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private readonly ILifetimeScope lifetimeScope;
        private readonly WindowAccessor windowAccessor;
        private readonly IWindowManager windowManager;
        private readonly HttpAccessor httpAccessor;
        private readonly TrtcAccessor trtcAccessor;

        private LiveBroadcastViewModel parentScreen;
        private BindableCollection<AttendeeModel> attendeeModels = new BindableCollection<AttendeeModel>();

        public AttendeesViewModel(HttpAccessor httpAccessor, TrtcAccessor trtcAccessor, ILifetimeScope lifetimeScope,
            IWindowManager windowManager)
        {
            this.httpAccessor = httpAccessor;
            this.trtcAccessor = trtcAccessor;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
            // Resolved from the lifetime scope rather than taken as a constructor argument; it is
            // only used for the failure toast in SortAsTop.
            windowAccessor = lifetimeScope.Resolve<WindowAccessor>();
            // This aggregator subscription is made once here and is not undone in OnDeactivate, so
            // RenameNotification reaches Handle even while the screen is inactive.
            IoC.Get<IEventAggregator>().Subscribe(this);
        }

        public LiveBroadcastViewModel ParentScreen
        {
            get => parentScreen;

            set
            {
                if (Equals(parentScreen, value))
                    return;
                parentScreen = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ParentScreen)));
            }
        }

        /// <summary>
        /// The collection does not raise a change for this property, so it is raised by hand in the
        /// AttendeeModels setter and after each enter or leave.
        /// </summary>
        public int AttendeesCount => AttendeeModels.Count;

        public BindableCollection<AttendeeModel> AttendeeModels
        {
            get => attendeeModels;

            set
            {
                if (Equals(AttendeeModels, value))
                    return;
                attendeeModels = value;
                // Replacing the collection can change the count, so bindings on AttendeesCount are
                // told as well.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttendeesCount)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AttendeeModels)));
            }
        }

        private Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            try
            {
                // The local user is matched by the IsLocal flag and a remote user by MemberId
                // equal to the stream id. A state change for someone not in the list is dropped.
                var attendee = e.IsLocal ? AttendeeModels.FirstOrDefault(dd => dd.IsLocal) : AttendeeModels.FirstOrDefault(dd => dd.MemberId == e.StreamId);
                if(attendee == null)
                    return Task.CompletedTask;
                // Operate types other than Mic and Camera leave the attendee unchanged.
                switch(e.Operate)
                {
                    case TrtcOperateType.Mic:
                        attendee.IsMicOn = e.State;
                        break;
                    case TrtcOperateType.Camera:
                        attendee.IsCameraOn = e.State;
                        break;
                }
            }
            catch(Exception ex)
            {
                logger.Warn(ex);
            }
            // The work is synchronous; a completed Task is returned only so the method matches the
            // Task-returning event signature.
            return Task.CompletedTask;
        }

        private async Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs e)
        {
            try
            {
                // Awaited before the list changes, so if this call throws, the catch logs it and
                // the enter or leave is not applied.
                await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting?.MeetId);
                if(e.IsLocal)
                {
                    // The local user leaving is ignored here. On entry the local row counts as
                    // host for both Compere and Secretary, and CanOperate is always false for
                    // oneself.
                    if(e.State)
                    {
                        AttendeeModels.Add(new AttendeeModel()
                        {
                            MemberId = httpAccessor.MeetMember.MeetMembersId,
                            MeetOrder = httpAccessor.MeetMember.meetOrder,
                            JoinAvatar = httpAccessor.MeetMember.joinAvatar,
                            MeetName = httpAccessor.MeetMember.meetName,
                            IsLocal = e.IsLocal,
                            IsCompereOrDirector = httpAccessor.MeetMember.GetMemberRole() == CustomMembers.Compere || httpAccessor.MeetMember.GetMemberRole() == CustomMembers.Secretary,
                            CanOperate = false
                        });
                    }
                }
                else
                {
                    if(e.State)
                    {
                        // A remote user who is not in MeetUserMembers is not added. Nothing stops
                        // a second enter event for the same user from adding a second row.
                        var m = httpAccessor.MeetUserMembers.FirstOrDefault(mm => mm.MeetMembersId == e.UserId);
                        if(m != null)
                        {
                            // Only Compere marks a remote row as host. CanOperate needs the local
                            // user to be host and the remote user to be neither Compere nor
                            // Secretary. Example: a local compere and an ordinary guest give true,
                            // while a local ordinary guest always gives false.
                            AttendeeModels.Add(new AttendeeModel()
                            {
                                MemberId = m.MeetMembersId,
                                MeetOrder = m.meetOrder,
                                JoinAvatar = m.joinAvatar,
                                MeetName = m.meetName,
                                IsLocal = e.IsLocal,
                                IsCompereOrDirector = m.GetMemberRole() == CustomMembers.Compere,
                                CanOperate = IsCompereOrDirector && m.GetMemberRole() != CustomMembers.Compere && m.GetMemberRole() != CustomMembers.Secretary
                            });
                        }
                    }
                    else
                    {
                        // On leave only the first row with that MemberId is removed.
                        var m = AttendeeModels.FirstOrDefault(a => a.MemberId == e.UserId);
                        if(m != null)
                        {
                            AttendeeModels.Remove(m);
                        }

                    }
                }

                NotifyOfPropertyChange(nameof(AttendeesCount));
            }
            catch(Exception ex)
            {
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// This toggles rather than only turning off: a muted attendee is sent OnMic. IsMicOn is
        /// not changed here; in this class it is only set by StateChanged.
        /// </summary>
        public void TurnOffMic(AttendeeModel attendee)
        {
            if(attendee.IsMicOn)
            {
                httpAccessor.WsSendSingle(attendee.MemberId, CustomCommand.OffMic);
            }
            else
            {
                httpAccessor.WsSendSingle(attendee.MemberId, CustomCommand.OnMic);
            }
            attendee.IsShowPopup = false;
        }

        /// <summary>
        /// This toggles the same way with the guest camera commands. IsCameraOn is left for
        /// StateChanged to update.
        /// </summary>
        public void TurnOffCamera(AttendeeModel attendee)
        {
            if(attendee.IsCameraOn)
            {
                httpAccessor.WsSendSingle(attendee.MemberId, CustomCommand.GuestCloseCamera);
            }
            else
            {
                httpAccessor.WsSendSingle(attendee.MemberId, CustomCommand.GuestOpenCamera);
            }
            attendee.IsShowPopup = false;
        }

        /// <summary>
        /// The server assignment must succeed before the target is told. The local role is then
        /// re-read by rejoining the meeting. Exceptions are not caught here, and the popup closes
        /// whether or not the assignment worked.
        /// </summary>
        public async Task AssignMaster(AttendeeModel attendee)
        {
            var toast = new TalviRixUserToastMaster()
            {
                MeetId = httpAccessor.Meeting.MeetId,
                UserGuid = httpAccessor.TalviRixUser.UserGuId,
                UserGuidAssign = attendee.MemberId
            };
            bool res = await httpAccessor.ToastMasterAssignAsync(toast);
            if(res)
            {
                httpAccessor.WsSendSingle(attendee.MemberId, CustomCommand.AssignMaster);

                await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting.MeetId);
                var info = await httpAccessor.JoinMeetingAsync(httpAccessor.Meeting);
                // If the local user is no longer Compere, both this screen and the parent lose
                // host rights, and CanOperate is recomputed for every remote row.
                if(info.GetMemberRole() != CustomMembers.Compere)
                {
                    ParentScreen.IsCompereOrDirector = false;
                    IsCompereOrDirector = false;
                    RefreshAttendeeModels();
                }
            }
            attendee.IsShowPopup = false;
        }

        public Task Fixed(AttendeeModel attendee)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only remote rows are updated. A row whose member is missing from MeetUserMembers keeps
        /// its old flags. CanOperate becomes true only when the local user is host and that row is
        /// not Compere.
        /// </summary>
        public void RefreshAttendeeModels()
        {
            try
            {
                AttendeeModels.Where(i => !i.IsLocal).ForEach(i =>
                {
                    var mm = httpAccessor.MeetUserMembers.FirstOrDefault(e => e.MeetMembersId == i.MemberId);
                    if(mm != null)
                    {
                        i.IsCompereOrDirector = mm.GetMemberRole() == CustomMembers.Compere;
                        i.CanOperate = IsCompereOrDirector && !i.IsCompereOrDirector;
                    }
                });
            }
            catch(Exception ex)
            {
                logger.Warn(ex);
            }
        }

        //重命名
        public void Rename(AttendeeModel attendee)
        {
            var screen = lifetimeScope.Resolve<EntryViewModel>();
            screen.DisplayName = "改名";
            screen.Desc = "输入一个新的屏幕显示姓名:";
            screen.Text = attendee.MeetName;
            // This runs when the dialog is submitted. A successful server update is followed by a
            // broadcast to all clients and the IM group name card update. It returns true even
            // when the server update fails, and attendee.MeetName is not changed here.
            screen.SubmitContinue = async () =>
            {
                var nickName = new TalviRix_NickName()
                {
                    MeetId = httpAccessor.Meeting.MeetId,
                    MeetingNickName = screen.Text,
                    GuestGuid = attendee.MemberId,
                };
                var res = await httpAccessor.UpdateUserMeetingNickNameAsync(nickName);
                if(res)
                {
                    httpAccessor.WsSendAllUpdateReName(CustomCommand.GuestModifyName, attendee.MemberId, screen.Text);
                    var NameCard = new TalviRix_IM_SetGroupNameCard()
                    {
                        GroupId = httpAccessor.Meeting.IMGroupId,
                        Member_Account = attendee.MemberId,
                        NameCard = screen.Text
                    };
                    await httpAccessor.GroupNameCardAsync(NameCard);
                }
                return true;
            };
            // The popup is closed only after the modal dialog returns.
            windowManager.ShowDialog(screen);
            attendee.IsShowPopup = false;
        }

        /// <summary>
        /// The chain is relinked by changing three MeetOrder values, using neighbours taken from
        /// positions in AttendeeModels. Example with the chain A(""), B(A), C(B), D(C), moving C:
        /// oldTop=A, prev=B, next=D, so A=C, C="", D=B. The chain then reads C, A, B, D.
        /// </summary>
        public async Task SortAsTop(AttendeeModel newTop)
        {
            try
            {
                var attendees = AttendeeModels;
                var oldTop = attendees.FirstOrDefault();
                // Nothing happens for an empty list, a null argument, or an attendee that is
                // already first.
                if(oldTop == null || newTop == null || oldTop == newTop)
                    return;

                var newTopIndex = attendees.IndexOf(newTop);
                AttendeeModel prev = null;
                var prevIndex = newTopIndex - 1;
                if(!(prevIndex < 0))
                {
                    prev = attendees[prevIndex];
                }
                AttendeeModel next = null;
                var nextIndex = newTopIndex + 1;
                if(nextIndex < attendees.Count)
                {
                    next = attendees[nextIndex];
                }

                oldTop.MeetOrder = newTop.MemberId;
                newTop.MeetOrder = string.Empty;
                // When newTop is last there is no next row to relink. When it is at index 1, prev
                // is oldTop itself, and next then points to oldTop.
                if(prev != null && next != null)
                {
                    next.MeetOrder = prev.MemberId;
                }

                var mid = httpAccessor.Meeting.MeetId;

                // The local MeetOrder values are already changed at this point. If the server call
                // throws, they stay changed, OrderIndex is not recomputed, and the error is logged
                // and shown as a toast.
                await httpAccessor.Guest1SetTopAsync(mid, oldTop.MemberId, prev?.MemberId, newTop.MemberId, next?.MemberId);
                httpAccessor.WsSendAllGuestTop(newTop.MemberId);
                // Only the side effect of setting OrderIndex is used; the returned sequence is
                // discarded.
                SortAndSetIndexTrtc(attendees);
            }
            catch(Exception ex)
            {
                logger.Error(ex);
                windowAccessor.Toast("操作失败：" + ex.Message);

            }
        }

        public void Rename(string guid, string name)
        {
            try
            {
                // First throws for an unknown guid, and that exception is logged as a warning.
                var m = AttendeeModels.First(i => i.MemberId == guid);
                if(m != null)
                {
                    m.MeetName = name;
                }
            }
            catch(Exception ex)
            {
                logger.Warn(ex);
            }
        }

        public void CloseAllMic()
        {
            httpAccessor.WsSendAll(CustomCommand.CloseMicAll);
        }

        public void OpenAllMic()
        {
            httpAccessor.WsSendAll(CustomCommand.OpenMicAll);
        }

        public void GetPermission()
        {
        }

        /// <summary>
        /// This only broadcasts the removal command; the local list is not changed here.
        /// </summary>
        public void Remove(AttendeeModel attendee)
        {
            httpAccessor.WsSendAllRemove(CustomCommand.RemoveGuest, attendee.MemberId);
            attendee.IsShowPopup = false;
        }

        public void Remove(IEnumerable<string> guids)
        {
            // Iterating backwards keeps RemoveAt from shifting rows that have not been checked
            // yet. guids is searched once for each row.
            for(int i = AttendeeModels.Count - 1; i >= 0; i--)
            {
                if(guids.Contains(AttendeeModels[i].MemberId))
                {
                    AttendeeModels.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Applies the same three-value relink as SortAsTop for a top change received from the
        /// socket, without calling the server or broadcasting.
        /// </summary>
        private void UpdateAttendeeModelSort(string topId)
        {
            if(topId == null)
                return;

            var attendees = AttendeeModels;
            var newTop = attendees.FirstOrDefault(dd => dd.MemberId == topId);
            var oldTop = attendees.FirstOrDefault();
            if(oldTop == null || newTop == null)
                return;

            if(oldTop == newTop)
                return;

            var newTopIndex = attendees.IndexOf(newTop);
            AttendeeModel prev = null;
            var prevIndex = newTopIndex - 1;
            if(!(prevIndex < 0))
            {
                prev = attendees[prevIndex];
            }
            AttendeeModel next = null;
            var nextIndex = newTopIndex + 1;
            if(nextIndex < attendees.Count)
            {
                next = attendees[nextIndex];
            }

            oldTop.MeetOrder = newTop.MemberId;
            newTop.MeetOrder = string.Empty;
            if(prev != null && next != null)
            {
                next.MeetOrder = prev.MemberId;
            }

            SortAndSetIndexTrtc(attendees);
        }

        /// <summary>
        /// This is a lazy iterator, so source is read and the chain rebuilt each time the result is
        /// enumerated. The first empty-string row comes first, then each row whose MeetOrder names
        /// the previous one. Removing each found row from orded ends the walk even if the links
        /// form a cycle. Ordered rows left off the chain follow in source order, then the unordered
        /// ones.
        /// </summary>
        private IEnumerable<AttendeeModel> LoadOrderedMeetMembers(IEnumerable<AttendeeModel> source)
        {
            //先排序好的
            var orded = new List<AttendeeModel>(source.Where(dd => dd.MeetOrder != null));
            //没有排序的
            var no_order = new List<AttendeeModel>(source.Where(dd => dd.MeetOrder == null));

            var top = orded.FirstOrDefault(dd => dd.MeetOrder == string.Empty);
            if(top != null)
            {
                orded.Remove(top);
                yield return top;

                AttendeeModel prev = top;
                while(true)
                {
                    var next = orded.FirstOrDefault(dd => dd.MeetOrder == prev.MemberId);
                    if(next == null)
                        break;

                    orded.Remove(next);
                    yield return next;
                    prev = next;
                }
            }

            foreach(var item in orded)
                yield return item;

            foreach(var item in no_order)
                yield return item;
        }

        /// <summary>
        /// Numbering starts at 0 in chain order. The returned sequence is still lazy and would sort
        /// again if enumerated.
        /// </summary>
        private IEnumerable<AttendeeModel> SortAndSetIndexTrtc(IEnumerable<AttendeeModel> source)
        {
            var index = 0;
            var orded = LoadOrderedMeetMembers(source);
            foreach(var item in orded)
            {
                item.OrderIndex = index++;
            }

            return orded;
        }

        #region 消息处理

        public void Handle(Framework.Models.RenameNotification message)
        {
            Rename(message.guid, message.rename);
        }

        /// <summary>
        /// Only GuestTop is handled. Its first operating user becomes the top; an empty list yields
        /// null, which UpdateAttendeeModelSort ignores.
        /// </summary>
        private void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
        {
            var wsInfo = e.Args;
            if (wsInfo.Command != CustomCommand.GuestTop) return;
            UpdateAttendeeModelSort(wsInfo.SocketCommand.OperatingUserGuid.FirstOrDefault());
        }

        /// <summary>
        /// Handlers added here are removed in OnDeactivate, so repeated activation does not attach
        /// them twice. The local role is recomputed on each activation.
        /// </summary>
        protected override void OnActivate()
        {
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom += TrtcAccessor_UserEnterLeaveRoom;
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;

            IsCompereOrDirector = httpAccessor.MeetMember.GetMemberRole() == CustomMembers.Compere || httpAccessor.MeetMember.GetMemberRole() == CustomMembers.Secretary;
            base.OnActivate();
        }

        private bool isCompereOrDirector;

        public bool IsCompereOrDirector
        {
            get => isCompereOrDirector;
            set
            {
                if(isCompereOrDirector == value)
                    return;
                isCompereOrDirector = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCompereOrDirector)));
            }
        }


        /// <summary>
        /// Detaching these handlers stops room and socket updates while the screen is inactive.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom -= TrtcAccessor_UserEnterLeaveRoom;
            httpAccessor.WsMessageReceived -= HttpAccessor_WsMessageReceived;

            base.OnDeactivate(close);
        }

        #endregion 消息处理
    }
}
