/*
 * Runs a paged grid of video tiles for a live meeting, driven by events from the real-time video
 * accessor and member data from the HTTP accessor. OnActivate subscribes the handlers and loads
 * the local tile, and OnDeactivate detaches them and releases the video views. When a user enters
 * or leaves, the member list is refetched, RoomMembers is updated, and RefreshItems fills Items
 * with the current page's slice of at most PageSize members. In teaching mode the first tile is
 * taken out of Items into BigVideo. A remote screen share fills SubShareScreenView and switches
 * teaching mode on or off with the share state.
 */
using DynamicData;
using DynamicData.Binding;
using RENRILIO.Widgets;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using MeldaVex.DapperFramework.Entity;
using ManageLiteAV;
using Autofac;
using NLog;
using ObnoDexLibrary;
using SunTaiLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TalviRix.Client
{
    public class LiveVideoViewModel : Conductor<MultiVideoItemViewModel>.Collection.AllActive
    {
        private readonly TrtcAccessor trtcAccessor;
        protected readonly HttpAccessor httpAccessor;

        /// <summary>
        /// The injected myVideoItem is the single local-user tile. It is readonly, so TryLoadLocal
        /// and RefreshItems re-activate this same instance and never create a new one.
        /// </summary>
        public LiveVideoViewModel(TrtcAccessor trtcAccessor, HttpAccessor httpAccessor, MultiVideoItemViewModel myVideoItem)
        {
            this.trtcAccessor = trtcAccessor;
            this.httpAccessor = httpAccessor;
            this.myVideoItem = myVideoItem;
        }


        private MultiVideoItemViewModel bigVideo;
        private readonly MultiVideoItemViewModel myVideoItem;

        /// <summary>
        /// The enlarged tile in teaching mode. It is kept out of Items, so code that looks up tiles
        /// by user has to check BigVideo separately, as TrtcAccessor_StateChanged does.
        /// </summary>
        public MultiVideoItemViewModel BigVideo
        {
            get => bigVideo;
            set
            {
                if (Equals(bigVideo, value)) return;
                bigVideo = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BigVideo)));
            }
        }
        
        private TXLiteAVVideoView subShareScreenView;
        /// <summary>
        /// Render target for a remote user's screen share on the sub stream. While it is non-null,
        /// teaching mode does not promote a tile and double-clicks are ignored.
        /// </summary>
        public TXLiteAVVideoView SubShareScreenView
        {
            get => subShareScreenView;
            set
            {
                if (Equals(subShareScreenView, value)) return;
                subShareScreenView = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubShareScreenView)));
            }
        }

        private bool _IsTeachingMode;
        public bool IsTeachingMode
        {
            get => _IsTeachingMode;
            set
            {
                if (_IsTeachingMode == value) return;
                // Set only reports a change when the value differs, so OnIsTeachingModeChanged
                // runs once per real transition.
                if (Set(ref _IsTeachingMode, value)) OnIsTeachingModeChanged(value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsTeachingMode)));
            }
        }

        /// <summary>
        /// Number of tiles left in Items that belong to the local user, counted right after
        /// teaching mode removes the first tile.
        /// </summary>
        public int my_video_number;

        /// <summary>
        /// When entering teaching mode with no screen share, the first grid tile becomes BigVideo.
        /// In every other case the current BigVideo is cleared and activated back into Items.
        /// </summary>
        private void OnIsTeachingModeChanged(bool newValue)
        {
            if (newValue && SubShareScreenView == null)//教学模式
            {
                // Order matters here. BigVideo must capture the first tile before it is removed.
                // DeactivateItem without close keeps the tile in Items, so the explicit Remove is
                // what takes it out of the grid.
                BigVideo = Items.FirstOrDefault();
                DeactivateItem(Items.FirstOrDefault());//item自动出来隐藏，这里原视为从视听变为教学模式所需操作
                Items.Remove(Items.FirstOrDefault());
                //下面这段是计算出自己有一个视频框
                my_video_number = Items.Where(x => x.UserId == myVideoItem.UserId).ToList().Count();
                return;

            }
            //视听模式
            var previousBigVideo = BigVideo;
            // BigVideo is cleared before ActivateItem so that, once the tile is back in Items,
            // BigVideo no longer points at it.
            BigVideo = null;
            ActivateItem(previousBigVideo);
        }



        /// <summary>
        /// Resets Page_i to 1 before changing the mode. Otherwise only TurnPage moves Page_i up and
        /// down.
        /// </summary>
        public void SwitchMode(bool isTeachingMode)
        {
            Page_i = 1;
            IsTeachingMode = isTeachingMode;
        }

        /// <summary>
        /// Swaps a double-clicked grid tile into the big view, only in teaching mode and only with
        /// no screen share. Example: with grid A,B,C and big X, double-clicking B gives big B and
        /// grid A,C plus X, which is re-added to Items by ActivateItem.
        /// </summary>
        public void CameraItemDoubleClick(MultiVideoItemViewModel camera)
        {
            if (camera == null)
                return;

            if (!IsTeachingMode) return;

            if (SubShareScreenView != null)
            {
                return;
            }

            DeactivateItem(camera);
            Items.Remove(camera);
            var previousBigVideo = BigVideo;

            if (previousBigVideo != null)
            {
                BigVideo = null;
                ActivateItem(previousBigVideo);
            }
            BigVideo = camera;
        }




        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 处理超管解散会议
        /// </summary>

        private void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
        {
            if (e.Args.Command == CustomCommand.SUPERDISsolutionMEETING)
            {
            }
        }

        /// <summary>
        /// Applies a camera, mic or screen-share change for one user. It first updates the matching
        /// RoomMembers entry (camera only), then finds the visible tile. For a local change that is
        /// myVideoItem; otherwise it is a tile in Items or BigVideo with the same UserId. Any
        /// exception is logged as a warning and not rethrown.
        /// </summary>
        async private Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs e)
        {
            try
            {
                //状态改变后由RemoteUsers更改其他参会者的IsCameraOn
                var roomMember = RoomMembers.FirstOrDefault(dd => dd.Member.MeetMembersId == e.StreamId);
                if (roomMember != null)
                    switch (e.Operate)
                    {
                        case TrtcOperateType.Camera:
                            roomMember.IsCameraOn = e.State;
                            break;
                        case TrtcOperateType.Mic:
                            break;
                        case TrtcOperateType.ShareScreen:
                            break;
                    }
                //遍历寻找该状态变化的人，是不是自己
                var item = e.IsLocal ? myVideoItem : Items.Merge(new[] { BigVideo }).ExcludeNull().FirstOrDefault(dd => dd.UserId == e.UserId);
                // The latest cloud instance is stored so TurnPage and RefreshItems can render
                // tiles with it later.
                TRTCCloud = e.TRTCCloud;
                switch (e.Operate)
                {
                    case TrtcOperateType.Mic:
                        // A mic change for a user with no visible tile ends the handler. Turning
                        // the mic off also zeroes Volume, so the tile does not keep the last
                        // reported level.
                        if (item == null) return;
                        item.IsMicOn = e.State;
                        if (!item.IsMicOn)
                        {
                            item.Volume = 0;
                        }
                        break;

                    case TrtcOperateType.Camera:

                        if (item == null) return;
                        item.IsCameraOn = e.State;

                        // Waits for the tile's view to finish loading before touching rendering.
                        // Only remote big streams are started or stopped here; for the local user,
                        // only the tile state and view are updated.
                        await item.ViewLoadedTask;

                        if (!e.IsLocal)
                        {
                            if (e.State)
                            {
                                e.TRTCCloud.startRemoteView(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, IntPtr.Zero);
                            }
                            else
                            {
                                e.TRTCCloud.stopRemoteView(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                            }
                        }
                        OnUIThread(() => {
                            item.UpdateCameraView(e.State, e.TRTCCloud);
                        });



                        // 个人摄像头改变后的 全体转向状态改变
                        MultiVideoItemViewModel member = RoomMembers.FirstOrDefault(i => i.Member.MeetMembersId == e.UserId);
                        if (member != null)
                        {
                            member.IsCameraOn = e.State;
                        }


                        break;

                    // A remote share start does two things on the UI thread. It returns any
                    // BigVideo to Items and binds a new view to the sub stream in fit mode, and
                    // the sub stream is then started. A remote share stop unbinds and clears that
                    // view.
                    case TrtcOperateType.ShareScreen:

                        if (item != null)
                        {
                            item.IsShareScreenOn = e.State;
                        }

                        if (e.IsLocal)
                        {
                        }
                        else
                        {
                            if (e.State)
                            {
                                OnUIThread(() => {
                                    if (BigVideo != null)
                                    {
                                        ActivateItem(BigVideo);
                                        BigVideo = null;
                                    }
                                    var tContainer = new TXLiteAVVideoView();
                                    tContainer.RegEngine(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeSub, e.TRTCCloud);
                                    tContainer.SetRenderMode(TRTCVideoFillMode.TRTCVideoFillMode_Fit);
                                    SubShareScreenView = tContainer;
                                });
                                trtcAccessor.Trtc.startRemoteView(e.StreamId, TRTCVideoStreamType.TRTCVideoStreamTypeSub, IntPtr.Zero);
                            }
                            else
                            {
                                OnUIThread(() => {
                                    SubShareScreenView?.RemoveEngine(trtcAccessor.Trtc);
                                    SubShareScreenView = null;
                                });
                            }
                        }

                        //下面代码监听屏幕分享状态，让其他用户受到影响，进入教学模式
                        IsTeachingMode = e.State;
                        break;

                }


            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// An empty userId marks the local user's volume entry. Other entries are matched to tiles
        /// in Items by MeetMembersId, and members with no tile on the current page are skipped.
        /// </summary>
        private void TrtcAccessor_UserVoiceVolume(object sender, TRTCVolumeInfo[] userVolumes)
        {
            try
            {
                Parallel.ForEach(userVolumes, item =>
                {
                    if (string.IsNullOrEmpty(item.userId))
                    {
                        myVideoItem.Volume = item.volume;
                    }
                    else
                    {
                        var view = Items.FirstOrDefault(e => e.Member.MeetMembersId == item.userId);
                        if (view != null)
                        {
                            view.Volume = item.volume;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// 添加 未在Items 会议成员成员
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        private bool AddGuestItemIfAllow(string uid)
        {
            // Returns true only when a new tile was activated. A member already shown, or one who
            // is not found or fails CanOpenCamera, gives false.
            bool isOK = false;
            if (Items.Any(dd => dd.Member.MeetMembersId == uid))//列表里含有该会员
            {
                return isOK;
            }
            var guest = httpAccessor.MeetUserMembers.FirstOrDefault(dd => dd.MeetMembersId == uid && dd.CanOpenCamera());

            if (guest != null)
            {
                //添加这个参会者
                var item = IoC.Get<MultiVideoItemViewModel>();
                item.Member = guest;
                // Index is the member's position in OrderedMeetMembers, or -1 if Array.IndexOf
                // does not find it there.
                item.Index = Array.IndexOf(httpAccessor.OrderedMeetMembers, guest);
                ActivateItem(item);
                isOK = true;
            }
            else
            {
                logger.Debug("此人权限不足，不展示摄像头", uid);
            }
            return isOK;
        }

        /// <summary>
        /// 将于我的视频信息加入列表
        /// </summary>
        private void TryLoadLocal()
        {
            // Binds the local tile to the current meeting member and activates it, and a Compere
            // is also marked IsAssistant. Any failure is logged as an error.
            try
            {
                myVideoItem.Member = httpAccessor.MeetMember;
                myVideoItem.IsLocal = true;
                if (myVideoItem.IsLocal && myVideoItem.Member.meetRole == (int)CustomMembers.Compere)
                {
                    myVideoItem.IsAssistant = true;
                }

                ActivateItem(myVideoItem);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }


        /// <summary>
        /// Maximum number of tiles on one page. RefreshItems also uses it as the slice size taken
        /// from RoomMembers.
        /// </summary>
        public int PageSize { get; } = 9;
        private int page_i = 1;//选择的是第几个翻页方案
        /// <summary>
        /// Counter of page turns: TurnPage adds or subtracts one per call, and SwitchMode resets it
        /// to 1. It is kept apart from PageIndex.
        /// </summary>
        public int Page_i
        {
            get => page_i;
            set
            {
                if (page_i == value) return;
                page_i = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Page_i)));
            }
        }

        /// <summary>
        /// 当前页签
        /// </summary>
        private int pageIndex = 0;
        /// <summary>
        /// Zero-based page number. RefreshItems skips PageIndex * PageSize members to reach the
        /// current page.
        /// </summary>
        public int PageIndex
        {
            get => pageIndex;
            set
            {
                if (pageIndex == value) return;
                pageIndex = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PageIndex)));
            }
        }


        /// <summary>
        /// 方便特定的页数选择方案
        /// </summary>
        private int pageNext = 0;
        /// <summary>
        /// Direction of the last turn, -1 for back and 1 for forward, which is passed on to
        /// TurnPage.
        /// </summary>
        public int PageNext
        {
            get => pageNext;
            set
            {
                if (pageNext == value) return;
                pageNext = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PageNext)));
            }
        }

        /// <summary>
        /// 计算有多少个视频框
        /// </summary>
        public int VideoCount
        {
            // Change notification for this value is raised from the RoomMembers setter.
            get => RoomMembers.Count;

        }
        /// <summary>
        /// 上一页
        /// </summary>
        public void PrePage()
        {
            if (PageIndex > 0)//页签大于0的情况减一
            {
                // PageNext is set first so TurnPage decrements Page_i. The prefix --PageIndex
                // changes the property and passes the new value in one step.
                PageNext = -1;
                TurnPage(--PageIndex, PageNext);
            }
        }

        /// <summary>
        /// 减少数据的判断函数
        /// </summary>
        public bool NextPage_SL()
        {
            // Same last-page test as NextPage, without turning the page. Example: with 20 members
            // and PageSize 9, Ceiling(20/9)=3 pages, so the result is true at PageIndex 0 and 1
            // and false at 2. With no members the bound is -1, so the result is false.
            bool hasNextPage = PageIndex < Math.Ceiling((double)RoomMembers.Count / PageSize) - 1;
            if (hasNextPage)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 下一页
        /// </summary>
        public void  NextPage()
        {
            
            // The cast to double avoids integer division, which would give 2 pages instead of 3
            // for 20 members.
            bool hasNextPage = PageIndex < Math.Ceiling((double)RoomMembers.Count / PageSize) - 1;
            if (hasNextPage)//未到最后一页的情况加一
            {
                PageNext = 1;
                TurnPage(++PageIndex, PageNext);
            }



        }

        /// <summary>
        /// 翻页方法
        /// </summary>
        /// <param name="pageIndex">第几页</param>
        public List<MultiVideoItemViewModel> TurnPage(int pageIndex, int direction)
        {
            // Any direction other than -1 counts as forward for Page_i.
            if(direction==-1)
            {
                Page_i--;
            }
            else
            {
                Page_i++;
            }
            List<MultiVideoItemViewModel> pageMembers = null;
            // For an index in range, the local camera and mic state is saved first if myVideoItem
            // is active. All tiles are then deactivated, so RefreshItems can rebuild the page and
            // reapply the saved local camera state.
            if (pageIndex >= 0 && pageIndex <= RoomMembers.Count)
            {
                PageIndex = pageIndex;
                GlobalVars.CanUninitVideo = true;
                if (myVideoItem.IsActive)
                {
                    _IsLocalCameraOn = myVideoItem.IsCameraOn;
                    _IsLocalMicOn = myVideoItem.IsMicOn;
                }
                this.DeactivateAll(true);
            }

            //刷新本人以外的成员人数（刷新就是当点击翻页时，将Item 切换）
            pageMembers = RefreshItems();
            // In teaching mode with a current big view, the old big view is switched off and the
            // first tile of the new page takes its place, using the same steps as
            // OnIsTeachingModeChanged.
            if (IsTeachingMode)
            {
                if (BigVideo != null)
                {
                    BigVideo.UpdateCameraView(false, TRTCCloud);
                    BigVideo = Items.FirstOrDefault();
                    DeactivateItem(Items.FirstOrDefault());//item自动出来隐藏，这里原视为从视听变为教学模式所需操作
                    Items.Remove(Items.FirstOrDefault());
                }
            }
            // This is the page slice from RefreshItems, or an empty list when its guard did not
            // pass.
            return pageMembers;
        }

        private ITRTCCloud trtcCloud;
        public ITRTCCloud TRTCCloud
        {
            get => trtcCloud;
            private set
            {
                if (Equals(trtcCloud, value)) return;
                trtcCloud = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TRTCCloud)));
            }
        }

        /// <summary>
        /// Local camera state that TurnPage saves and RefreshItems reapplies to the local tile.
        /// </summary>
        private bool _IsLocalCameraOn;

        /// <summary>
        /// Local mic state, saved alongside the camera state in TurnPage.
        /// </summary>
        private bool _IsLocalMicOn;
        /// <summary>
        /// Cache keyed by each item's Key; ConnectRoomMembersList sorts it and binds it into
        /// RoomMembers.
        /// </summary>
        readonly SourceCache<MultiVideoItemViewModel, string> roomMembersCache = new SourceCache<MultiVideoItemViewModel, string>(tt=>tt.Key);

        /// <summary>
        /// 刷新方法
        /// </summary>
        private List<MultiVideoItemViewModel> RefreshItems()
        {
            var pageMembers = new List<MultiVideoItemViewModel>();

            // Only fills empty grid places. Example: with 20 members, PageIndex 2 and no tiles,
            // 20-18=2 is greater than 0 and 0<9, so it proceeds. With 2 tiles already shown, 2<2
            // fails and it stops.
            if (Items.Count < RoomMembers.Count - PageIndex * PageSize && Items.Count < PageSize)
            {

                
                // While the local screen share is on, no tiles are added and an empty list is
                // returned.
                if (trtcAccessor.IsShareScreenOn)
                {
                    return pageMembers;
                }

                
                //此处先筛选不在面板上的RoomMember
                var membersNotInGrid = RoomMembers.Where(a => !Items.Select(b => b.UserId).Contains(a.UserId)).ToList();
                // OrderByDescending on a bool puts true first, so non-Compere members come before
                // Compere members. The sort is stable, so RoomMembers order is kept within each
                // group.
                var orderedMembers = RoomMembers.OrderByDescending(member => member.Member.meetRole != (int)CustomMembers.Compere);
                
                
                //通过index计算出应该展示的　RoomMember　并且　Skip(PageIndex * PageSize) 　这里来控制页数切换
                var pageSlice = orderedMembers.Skip(PageIndex * PageSize).Take(PageSize);
                pageMembers.AddRange(pageSlice);


                
                //遍历不在面板上的成员RemovALL，判断是否是本人，将他们加入Items中
                // Only those on the current page's slice are added.
                foreach (var item in pageSlice.Intersect(membersNotInGrid))
                {

                    if (item != null)
                    {
                        // For the local entry, the shared myVideoItem is activated rather than the
                        // RoomMembers copy. On the UI thread its view is switched off, then set to
                        // the camera state TurnPage saved.
                        if (item.IsLocal)//是否本人
                        {
                            ActivateItem(myVideoItem);
                            OnUIThread(() => {
                                System.Diagnostics.Debug.WriteLine("自己摄像头：" + _IsLocalCameraOn.ToString());
                                myVideoItem.UpdateCameraView(false, this.TRTCCloud);//先关闭
                                myVideoItem.UpdateCameraView(_IsLocalCameraOn, this.TRTCCloud);//已开启模式打开
                            });
                        }
                        else
                        {
                            // The tile may not be added if the member lacks camera permission. In
                            // that case the lookup below finds no view and nothing is updated.
                            AddGuestItemIfAllow(item.Member.MeetMembersId);//不是本人，是参会者

                            var view = Items.Where(dd => dd.Member.MeetMembersId == item.Member.MeetMembersId).FirstOrDefault();

                            OnUIThread(() => {
                                System.Diagnostics.Debug.WriteLine("他人摄像头：" + item.IsCameraOn.ToString());
                                // The camera state comes from the RoomMembers entry, which
                                // TrtcAccessor_StateChanged keeps current.
                                view?.UpdateCameraView(item.IsCameraOn, this.TRTCCloud);
                            });
                        }

                    }
                }

            }

            return pageMembers;
        }


        /// <summary>
        /// 在初始监听到新成员增加后进入房间，相应的后台需要有所调整
        /// </summary>
        private async Task TrtcAccessor_UserEnterLeaveRoom(object sender, TrtcUserEnterLeaveRoomArgs e)
        {
            try
            {
                // The member list is refreshed from the server first, so the CanOpenCamera lookups
                // below see current data.
                await httpAccessor.MeetSelectSecretaryAsync(httpAccessor.Meeting?.MeetId);//把所有成员拿下来的一个函数所有改变成调用MeetSelectSecretaryAsync,拿下来后放到httpAccessor.MeetUserMembers中
                                                                                                    //至此httpAccessor.MeetUserMembers已改变成最新的会议成员

                
                if (e.IsLocal)
                {
                    // When the local user enters, the mic and camera are turned on if the global
                    // auto settings ask for it. A RoomMembers copy of the local tile is added only
                    // if the member may open the camera, and only after the local view has loaded.
                    if (e.State)
                    {
                        if (GlobalVars.AutoMic)
                            trtcAccessor.TurnMic(true); ;
                        if (GlobalVars.AutoCamera)
                            trtcAccessor.TurnCamera(true);

                        if (myVideoItem.Member.CanOpenCamera())
                        {
                            await myVideoItem.ViewLoadedTask;


                            var viewItem = IoC.Get<MultiVideoItemViewModel>();

                            viewItem.Member = myVideoItem.Member;
                            viewItem.IsLocal = e.IsLocal;
                            // The copy takes myVideoItem's current flags. RefreshItems recognises
                            // it by IsLocal and shows myVideoItem instead.
                            viewItem.IsMicOn = myVideoItem.IsMicOn;
                            viewItem.IsCameraOn = myVideoItem.IsCameraOn;
                            viewItem.IsAssistant = myVideoItem.IsAssistant;
                            if (viewItem.Member.meetRole == (int)CustomMembers.Compere)
                            {
                                viewItem.IsAssistant = true;
                            }

                            RoomMembers.Add(viewItem);
                        }
                    }
                }
                else
                {
                    if (e.State)//拿MeetMember来创建实例，加到RoomMembers中
                    {
                        // Only members who pass CanOpenCamera get a RoomMembers entry, so others
                        // never reach the grid.
                        var guest = httpAccessor.MeetUserMembers.FirstOrDefault(dd => dd.MeetMembersId == e.UserId && dd.CanOpenCamera());

                        if (guest != null)
                        {
                            var viewItem = IoC.Get<MultiVideoItemViewModel>();


                            viewItem.Member = guest;
                            viewItem.IsLocal = e.IsLocal;
                            if (viewItem.Member.meetRole == (int)CustomMembers.Compere)
                            {
                                viewItem.IsAssistant = true;
                            }

                            RoomMembers.Add(viewItem);
                        }
                    }
                    else//state为false的时候，通过UserId移除RoomMembers中的人
                    {
                        // When a user leaves, the first RoomMembers entry with that id is removed,
                        // and the user's tile is released and closed.
                        var willRemove = RoomMembers.FirstOrDefault(i => i.Member.MeetMembersId == e.UserId);
                        if (willRemove != null) RoomMembers.Remove(willRemove);


                        var leavingTile = Items.FirstOrDefault(dd => dd.UserId == e.UserId);//判断Items Count项里是否有会议成员
                        if (leavingTile != null)
                        {
                            leavingTile.UninitVideo();
                            // Closing with true removes the tile from Items, which frees a place
                            // that the RefreshItems call below can fill.
                            DeactivateItem(leavingTile, true);
                        }

                        // If the leave empties a page other than the first, the grid goes back one
                        // page.
                        if (!Items.Any() && PageIndex > 0)
                        {
                            PageNext = -1;
                            TurnPage(--PageIndex, PageNext);
                        }
                    }

                }
                // Runs after every enter or leave, so the grid is topped up from the current page.
                RefreshItems();//activeitem
            }
            catch (Exception ex)
            {
                logger.Warn(ex);
            }
        }

        /// <summary>
        /// Subscribes the four handlers, activates the base conductor, then loads the local tile.
        /// OnDeactivate detaches the same four handlers, so each activation should be paired with a
        /// deactivation.
        /// </summary>
        protected override void OnActivate()
        {
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;
            trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom += TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.UserVoiceVolume += TrtcAccessor_UserVoiceVolume;

            base.OnActivate();

            TryLoadLocal();
        }

        /// <summary>
        /// Handlers are detached first so no event reaches tiles during teardown. The share view is
        /// then unbound and the local video released before base deactivation, and BigVideo is
        /// cleared last.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            GlobalVars.CanUninitVideo = true;
            httpAccessor.WsMessageReceived -= HttpAccessor_WsMessageReceived;
            trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
            trtcAccessor.UserEnterLeaveRoom -= TrtcAccessor_UserEnterLeaveRoom;
            trtcAccessor.UserVoiceVolume -= TrtcAccessor_UserVoiceVolume;

            SubShareScreenView?.RemoveEngine(trtcAccessor.Trtc);
            SubShareScreenView = null;

            myVideoItem?.UninitVideo();

            base.OnDeactivate(close);

            BigVideo = null;
        }


        /// <summary>
        /// Every member with a camera tile across all pages, while Items holds only the current
        /// page. Entries here are separate view models, matched to tiles by member id.
        /// </summary>
        private ObservableCollectionExtended<MultiVideoItemViewModel> roomMembers = new ObservableCollectionExtended<MultiVideoItemViewModel>();
        public ObservableCollectionExtended<MultiVideoItemViewModel> RoomMembers
        {
            get => roomMembers;
            set
            {
                if (Equals(RoomMembers, value)) return;
                roomMembers = value;
                // VideoCount reads RoomMembers.Count, so it is announced whenever the collection
                // is replaced.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(VideoCount)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(RoomMembers)));
            }
        }

        /// <summary>
        /// Sorts the cache so Compere entries come first (false sorts before true) and binds the
        /// result into RoomMembers. The returned subscription must be disposed to stop the updates.
        /// </summary>
        private IDisposable ConnectRoomMembersList()
        {
            return roomMembersCache.Connect()
                .Sort(SortExpressionComparer<MultiVideoItemViewModel>.Ascending(dd => !(dd.Member.meetRole == (int)CustomMembers.Compere)))//协助者排在前面
                .Bind(RoomMembers)
                .Subscribe();
        }
    }
}
