/*
 * Shows a grid of remote meeting members' camera streams as one playable material, keeping the
 * tiles in step with the live room. Tiles are built from two member sources: the room's member
 * dictionary and the HTTP member list, joined by user id. The layout switches between a single
 * screen-share tile while any remote member shares their screen, and up to nine camera tiles
 * otherwise. Activation subscribes to room, render and socket events and starts playback.
 * Deactivation unsubscribes, stops every tile and clears them, so Play and Stop must stay paired
 * with those handlers.
 */
using Autofac;
using Caliburn.Micro;
using RENRILIO.Widgets;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Models;
using MeldaVex.DapperFramework.Entity;
using ELab.Widgets;
using ManageLiteAV;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TalviRix.Client.Views
{
    [ForModel(typeof(MultiCameraMaterialInfo))]
    public class MultiCameraMaterialViewModel : MaterialViewModel<MultiCameraMaterialInfo>, IPlayableMaterial
    {
        /// <summary>
        /// Cap on tiles in the camera layout and on tiles added when a member joins; the
        /// member-list layout does not apply it.
        /// </summary>
        const int max_camera_count = 9;
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        private readonly IEventAggregator eventAggregator;
        public BindableCollection<MultiCameraMaterialItemViewModel> Items { get; } = new BindableCollection<MultiCameraMaterialItemViewModel>();
        private readonly ILifetimeScope lifetimeScope;
        private readonly TrtcAccessor trtcAccessor;
        private readonly HttpAccessor httpAccessor;
        /// <summary>
        /// Guards Play against a second subscription to the same events, and decides whether layout
        /// switches start their new tiles.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Set by each layout switch; while true, members joining the room are not given a tile.
        /// </summary>
        private bool isTeachingMode = false;

        public MultiCameraMaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
            trtcAccessor = lifetimeScope.Resolve<TrtcAccessor>();
            httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            eventAggregator = lifetimeScope.Resolve<IEventAggregator>();
            Material = new MultiCameraMaterialInfo { Id = Guid.NewGuid() };
        }

        public override bool CanDeleteMaterialResource => false;

        #region Thumb
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ImageSource imageSource;
        public override ImageSource Thumb
        {
            get => imageSource; set
            {
                if (Equals(imageSource, value)) return;
                imageSource = value;
                OnPropertyChanged(nameof(Thumb));
            }
        }
        #endregion
        protected override MaterialViewModel CloneProtected()
        {
            // The clone comes from the container, so it gets its own accessors and a new material
            // id.
            var clone = lifetimeScope.Resolve<MultiCameraMaterialViewModel>();
            // Only member, stream type and thumbnail are copied; IsPlaying stays false, so the
            // copied tiles are not joined to the render center.
            var items = Items.Select(dd => new MultiCameraMaterialItemViewModel(dd.MemberInfo) { StreamType = dd.StreamType, Thumb = dd.Thumb });
            clone.Items.AddRange(items);
            return clone;
        }
        public override void LoadInfo()
        {
            // Stops any playing tiles before the layout is rebuilt.
            Items.ForEach(dd => this.ChangeItemState(false, dd));
            // This local flag only picks the layout; the layout methods set the field of the same
            // name.
            var isTeachingMode = trtcAccessor.MeetMembers.Any(dd => dd.Value.IsShareScreenOn);
            if (isTeachingMode)
            {
                // Passing false leaves the share tile stopped; Play or a later state change starts
                // it.
                this.ChangeToOneSubStream(false);
            }
            else
            {
                this.ChangeToMultiBigStream(true);
            }
        }

        public void Play()
        {
            if (isPlaying) return;
            isPlaying = true;
            foreach (var item in Items)
            {
                // Only members whose camera is on are started; the rest stay stopped until a
                // camera state change arrives.
                if (trtcAccessor.MeetMembers.TryGetValue(item.UserId, out var mt) && mt.IsCameraOn)
                {
                    this.ChangeItemState(true, item);
                }
            }
            // Handlers are attached after the initial tiles start, and Stop detaches exactly these
            // three.
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom += TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.RenderCenter.ImageChanged += RenderCenter_ImageChanged;
        }
        public void Stop()
        {
            isPlaying = false;
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom -= TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.RenderCenter.ImageChanged -= RenderCenter_ImageChanged;
            // isPlaying is already false here, so every tile is stopped and leaves the render
            // center.
            Items.ForEach(dd => this.ChangeItemState(isPlaying, dd));
        }

        private async Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs args)
        {
            if (args.IsLocal)
            {
                return;
            }
            if (args.State)
            {
                // Example: with 9 tiles already shown, a tenth member joining gets no tile.
                if (Items.Count < max_camera_count && isTeachingMode == false)
                {
                    var member = httpAccessor.MeetUserMembers.FirstOrDefault(dd => dd.MeetMembersId == args.UserId);
                    // A member missing from the HTTP list, or one already shown, is skipped. The
                    // new tile is not started here; a later camera state change for its big stream
                    // can start it.
                    if (Items.All(dd => dd.UserId != args.UserId) && member != null)
                    {
                        var vmi = new MultiCameraMaterialItemViewModel(member) { StreamType = TRTCVideoStreamType.TRTCVideoStreamTypeBig };
                        Items.Add(vmi);
                    }
                }
            }
            else
            {
                // Leaving removes every tile for that user, whatever its stream type, and stops
                // the tiles that were playing in the render center.
                var needRemove = Items.Where(dd => dd.UserId == args.UserId).ToArray();
                needRemove.ForEach(dd => this.ChangeItemState(false, dd));
                Items.RemoveRange(needRemove);
            }
            await Task.CompletedTask;
        }

        private async Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            // Changes made by the local user are ignored; only remote members' events reshape the
            // grid.
            if (e.IsLocal) return;
            if (e.Operate == TrtcOperateType.ShareScreen)
            {
                if (e.State)
                {
                    // Whole grid is rebuilt; the new tiles start only while this material is
                    // playing.
                    this.ChangeToOneSubStream(isPlaying);
                }
                else
                {
                    this.ChangeToMultiBigStream(isPlaying);
                }
            }
            else if (e.Operate == TrtcOperateType.Camera)
            {
                // Only the first tile with both the same user and the same stream type is toggled,
                // so a big-stream event never touches a screen-share tile.
                Items.Where(dd => dd.UserId == e.UserId && dd.StreamType == e.StreamType).ForFirst(dd => ChangeItemState(e.State, dd));
            }
            await Task.CompletedTask;
        }

        private void RenderCenter_ImageChanged(object sender, ImageChangedArgs e)
        {
            // Image events can come from outside the UI thread; the thumbnail is bound to the
            // view, so it is set on the UI thread.
            Caliburn.Micro.Execute.OnUIThread(() =>
            {
                // Matching uses user and stream type, as in the camera handler.
                Items.Where(dd => dd.UserId == e.UserId).Where(dd => dd.StreamType == e.StreamType).ForFirst(dd =>
                {
                    Trace.TraceInformation("RenderCenter_ImageChanged() " + e.UserId);
                    dd.Thumb = e.ImageSource;
                });
            });
        }
        /// <summary>
        /// 转换成共享流
        /// </summary>
        private void ChangeToOneSubStream(bool autoPlay = false)
        {
            isTeachingMode = true;
            // Each current tile is passed to RenderCenter.Leave as the collection is cleared, so
            // no stale render subscription is left.
            Items.ClearWith(dd => trtcAccessor.RenderCenter.Leave(dd.UserId, dd.StreamType));
            // Room members are joined to HTTP members by id and directors are left out, so a
            // director sharing a screen never becomes the tile.
            var data = trtcAccessor.MeetMembers.Join(httpAccessor.MeetUserMembers, tt => tt.Key, mm => mm.MeetMembersId, (tt, mm) => new { tt, mm })
                 .Where(a => !a.mm.IsDirector())
                 .Select(a => new { tm = a.tt.Value, a.mm });
            // Only the first sharing member gets a tile; if no one is sharing, the grid stays
            // empty.
            var teaching = data.FirstOrDefault(dd => dd.tm.IsShareScreenOn);
            if (teaching != null)
            {
                var item = new MultiCameraMaterialItemViewModel(teaching.mm) { StreamType = TRTCVideoStreamType.TRTCVideoStreamTypeSub };
                Items.Add(item);
                if (autoPlay)
                {
                    this.ChangeItemState(autoPlay, item);
                }
            }
        }
        /// <summary>
        /// 成为混流
        /// </summary>
        private void ChangeToMultiBigStream(bool autoPlay = true)
        {
            isTeachingMode = false;
            Items.ClearWith(dd => trtcAccessor.RenderCenter.Leave(dd.UserId, dd.StreamType));
            var data = trtcAccessor.MeetMembers.Join(httpAccessor.MeetUserMembers, tt => tt.Key, mm => mm.MeetMembersId, (tt, mm) => new { tt, mm })
                 .Where(a => !a.mm.IsDirector())
                 .Select(a => new { tm = a.tt.Value, a.mm });
            // Example: with 12 non-director members in both lists, only the first 9 become
            // big-stream tiles.
            var vms = data.ToArray().Take(max_camera_count).Select(dd => new MultiCameraMaterialItemViewModel(dd.mm) { StreamType = TRTCVideoStreamType.TRTCVideoStreamTypeBig });
            Items.AddRange(vms);
            if (autoPlay)
            {
                foreach (var item in Items)
                {
                    // With autoPlay on, only members whose camera is on are joined; tiles for
                    // cameras that are off stay stopped.
                    if (trtcAccessor.MeetMembers.Any(dd => dd.Key == item.UserId && dd.Value.IsCameraOn))
                    {
                        this.ChangeItemState(autoPlay, item);
                    }
                }
            }
        }
        private void ChangeItemState(bool state, MultiCameraMaterialItemViewModel item)
        {
            if (item == null) return;
            // All render-center work and item updates for one tile run on the UI thread.
            this.OnUIThread(() =>
            {
                var oldState = item.IsPlaying; // 原来的状态
                item.IsPlaying = state; // 设置状态
                // Setting a state a tile already has changes nothing, so repeated start or stop
                // calls are harmless.
                if (oldState == state)
                {
                    Trace.TraceInformation($"ChangeItemState() oldState == state == {state}, return.");
                }
                else if (state)
                {
                    trtcAccessor.RenderCenter.Join(item.UserId, item.StreamType, false);
                    // The current image is read right after joining so the tile shows a frame
                    // before the next ImageChanged event.
                    item.Thumb = trtcAccessor.RenderCenter.GetImage(item.UserId, item.StreamType);
                }
                else
                {
                    trtcAccessor.RenderCenter.Leave(item.UserId, item.StreamType);
                    // Clearing the thumbnail also makes HaveVideo false.
                    item.Thumb = null;
                }
            });
        }
        private void HttpAccessor_WsMessageReceived(object sender, SunTaiLibrary.EventArgs<WSMessageInfo> e)
        {
            // Only the combination-stream command is handled, and only by logging the operating
            // user ids.
            if (e.Args.Command == CustomCommand.CombinationStream)
            {
                logger.Debug($"HttpAccessor_WsMessageReceived（CombinationStream）" + string.Join(",", e.Args.SocketCommand.OperatingUserGuid));
            }
        }
        /// <summary>
        /// 转会员大流式(轮巡模式)
        /// </summary>
        internal void ChangeToMembersBigStream(IEnumerable<string> members)
        {
            isTeachingMode = false;
            Items.ClearWith(dd => trtcAccessor.RenderCenter.Leave(dd.UserId, dd.StreamType));
            // Requested ids are matched to HTTP members by UserId, then kept only if present in
            // the room; order follows the requested list. Unknown ids, and members not in the
            // room, are dropped. The nine-tile cap is not applied.
            var memberInfos = members.Join(httpAccessor.MeetUserMembers, jm => jm, mm => mm.UserId, (jm, mm) => (mm));
            var data = memberInfos.Join(trtcAccessor.MeetMembers, jm => jm.UserId, tt => tt.Key, (mm, tt) => new MultiCameraMaterialItemViewModel(mm) { StreamType = TRTCVideoStreamType.TRTCVideoStreamTypeBig });
            Items.AddRange(data);
            // Unlike the camera layout, every new tile is started while playing, whatever the
            // member's camera state.
            if (isPlaying)
            {
                foreach (var item in Items)
                {
                    this.ChangeItemState(isPlaying, item);
                }
            }
        }

        protected override void OnActivate()
        {
            // The socket handler is attached before Play and detached in OnDeactivate, so
            // activation and deactivation must alternate.
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;
            this.Play();
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            httpAccessor.WsMessageReceived -= HttpAccessor_WsMessageReceived;
            this.Stop();
            // Stop has already made every tile leave the render center, so clearing here only
            // drops the view models.
            Items.Clear();
            Thumb = null;
            base.OnDeactivate(close);
        }
    }
    public class MultiCameraMaterialItemViewModel : Screen
    {
        public MultiCameraMaterialItemViewModel(TalviRix_MeetingMembersInfo member)
        {
            MemberInfo = member;
            // Member info must not be null: the constructor reads its name, and UserId and Avatar
            // read it later.
            DisplayName = member.meetName;
        }
        #region MemberInfo
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TalviRix_MeetingMembersInfo memberInfo;
        public TalviRix_MeetingMembersInfo MemberInfo
        {
            get => memberInfo; set
            {
                if (Equals(memberInfo, value)) return;
                memberInfo = value;
                // UserId and Avatar are read from the member, so both are raised whenever it
                // changes.
                OnPropertyChanged(nameof(UserId));
                OnPropertyChanged(nameof(Avatar));
                OnPropertyChanged(nameof(MemberInfo));
            }
        }
        #endregion
        public string UserId => MemberInfo.UserId;
        public string Avatar => MemberInfo.joinAvatar;
        #region StreamType
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TRTCVideoStreamType streamType;
        public TRTCVideoStreamType StreamType
        {
            get => streamType; set
            {
                if (streamType == value) return;
                streamType = value;
                OnPropertyChanged(nameof(StreamType));
            }
        }
        #endregion


        #region IsPlaying
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool isPlaying;
        public bool IsPlaying
        {
            get => isPlaying; set
            {
                if (isPlaying == value) return;
                isPlaying = value;
                // HaveVideo is derived from IsPlaying and Thumb, so both setters raise it.
                OnPropertyChanged(nameof(HaveVideo));
                OnPropertyChanged(nameof(IsPlaying));
            }
        }

        /// <summary>
        /// True only when a tile is playing and has received a frame; a started tile with no image
        /// yet still reads false.
        /// </summary>
        public bool HaveVideo => IsPlaying && Thumb != null;
        #endregion
        #region Thumb
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ImageSource thumb;
        public ImageSource Thumb
        {
            get => thumb; set
            {
                if (Equals(thumb, value)) return;
                thumb = value;
                OnPropertyChanged(nameof(HaveVideo));
                OnPropertyChanged(nameof(Thumb));
            }
        }
        #endregion
    }
}
