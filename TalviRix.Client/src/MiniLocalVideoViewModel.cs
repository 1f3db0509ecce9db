/*
 * Holds the video tiles of remote meeting members while the mini window is active, keeping them in
 * step with TRTC room events. On activation it subscribes to the accessor's enter/leave and
 * state-changed events and takes over every tile from liveVideoScreen, deactivating them there
 * without closing. On deactivation it unsubscribes and hands the tiles back the same way. An enter
 * event adds a tile only for a remote member who is found in the member list and passes
 * CanOpenCamera, and a leave event closes that member's tile. State events update the mic and
 * camera flags on an existing tile and start or stop its remote view.
 */
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Framework;
using RENRILIO.Widgets;
using MeldaVex.DapperFramework.Entity;
using ManageLiteAV;
using NLog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;

namespace TalviRix.Client
{
    /// <summary>
    /// With an AllActive conductor every item in Items is active at once, so ActivateItem adds a
    /// visible tile and DeactivateItem(x, true) removes and closes it.
    /// </summary>
    public class MiniLocalVideoViewModel : global::Caliburn.Micro.Conductor<MultiVideoItemViewModel>.Collection.AllActive
    {


        readonly TrtcAccessor trtcAccessor;

        private readonly HttpAccessor httpAccessor;


        public MiniLocalVideoViewModel(TrtcAccessor trtcAccessor, HttpAccessor httpAccessor)
        {
            this.trtcAccessor = trtcAccessor;
            this.httpAccessor = httpAccessor;
        }

        LiveVideoViewModel liveVideoScreenViewModel;
        /// <summary>
        /// The conductor that tiles are borrowed from and returned to; when it is null, activation
        /// only attaches the event handlers.
        /// </summary>
        public LiveVideoViewModel liveVideoScreen
        {
            get { return liveVideoScreenViewModel; }
            set
            {
                if (Equals(liveVideoScreenViewModel, value))
                    return;
                liveVideoScreenViewModel = value;
                NotifyOfPropertyChange(nameof(liveVideoScreen));
            }
        }

        static readonly ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        private async Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs e)
        {
            try
            {
                var tempSelectSecretaryMeetMemberList = await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting?.MeetId);

                // Only remote users are handled here; enter and leave events for the local user
                // fall through with no change.
                if (e.IsLocal == false)
                {
                    if (e.State == true)
                    {
                        // A repeated enter for a user who already has a tile is ignored, so this
                        // path never adds a second tile for the same user.
                        if (Items.Any(dd => dd.Member.MeetMembersId == e.UserId))
                        {
                            //已存在
                        }
                        else
                        {
                            // Members without camera rights (CanOpenCamera false), or not in
                            // MeetUserMembers at all, get no tile and only a debug log.
                            var memberEntity = httpAccessor.MeetUserMembers.FirstOrDefault(
                                dd => dd.MeetMembersId == e.UserId && dd.CanOpenCamera());

                            if (memberEntity != null)
                            {
                                var newItem = IoC.Get<MultiVideoItemViewModel>();
                                newItem.Member = memberEntity;
                                // Index is the member's position in OrderedMeetMembers, found by
                                // Array.IndexOf: the third member gets 2, and a member missing
                                // from the array gets -1.
                                newItem.Index = Array.IndexOf(httpAccessor.OrderedMeetMembers, memberEntity);
                                ActivateItem(newItem);
                            }
                            else
                            {
                                logger.Debug("此人权限不足，不展示摄像头", e.UserId);
                            }

                        }

                    }
                    else //退出
                    {
                        // On leave the matching tile is closed (close = true), which lets the
                        // tile's own OnDeactivate stop its video when GlobalVars.CanUninitVideo is
                        // set.
                        var existView = Items.FirstOrDefault(dd => dd.Member.MeetMembersId == e.UserId);
                        if (existView != null)
                        {
                            DeactivateItem(existView, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the HTTP call, is logged as a warning and not rethrown.
                logger.Warn(ex);
            }

        }

        private async Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            try
            {
                // Events are matched to a tile by comparing StreamId with MeetMembersId; events
                // for users without a tile are dropped.
                var item = Items.FirstOrDefault(dd => dd.Member.MeetMembersId == e.StreamId);

                if (item != null)
                {
                    switch (e.Operate)
                    {
                        case TrtcOperateType.Mic:
                            {
                                item.IsMicOn = e.State;

                                if (item.IsMicOn == false)
                                {
                                    // Turning the mic off also sets the volume to zero, so the
                                    // tile shows no level.
                                    item.Volume = 0.0;
                                }
                                break;
                            }
                        case TrtcOperateType.Camera:
                            {

                                item.IsCameraOn = e.State;

                                //让其他人停止渲染
                                if (e.IsLocal == false)
                                {
                                    // For remote users the big stream is started or stopped with
                                    // no native window handle; the picture itself is drawn by the
                                    // tile's video view created in UpdateCameraView.
                                    if (e.State == true)
                                    {
                                        e.TRTCCloud.startRemoteView(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, IntPtr.Zero);
                                    }
                                    else
                                    {
                                        e.TRTCCloud.stopRemoteView(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                                    }
                                }

                                // Creating or removing the tile's video view touches WPF controls,
                                // so it is marshalled to the UI thread.
                                OnUIThread(() =>
                                {
                                    item.UpdateCameraView(e.State, e.TRTCCloud);
                                });
                                break;
                            }
                        case TrtcOperateType.ShareScreen:
                            {
                                await Task.CompletedTask;
                                break;
                            }

                        default:
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }



        protected override void OnActivate()
        {
            // The handlers are attached before the tiles move in, and OnDeactivate detaches the
            // same two, so repeated activate/deactivate cycles don't stack subscriptions.
            trtcAccessor.UserEnterLeaveRoom += TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            base.OnActivate();

            if (liveVideoScreen != null)
            {
                this.ActivateAll(liveVideoScreen.Items);
                // DeactivateAll(false) deactivates without closing, so the tiles' OnDeactivate
                // skips its video teardown, which runs only when close is true.
                liveVideoScreen.DeactivateAll(false);
            }
        }


        protected override void OnDeactivate(bool close)
        {
            trtcAccessor.UserEnterLeaveRoom -= TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;


            if (liveVideoScreen != null)
            {
                // This is the reverse handover: the tiles go back to liveVideoScreen first and are
                // then deactivated here without closing, all before base.OnDeactivate runs.
                liveVideoScreen.ActivateAll(Items);
                this.DeactivateAll(false);
            }
            base.OnDeactivate(close);
        }
    }
}
