/*
 * Shows one meeting member's TRTC video stream, either camera (big) or screen share (sub), as a
 * material. LoadInfo matches Material.UserId against the HTTP member list and the TRTC member
 * table. Play joins the render center for the stream and subscribes to image and state events;
 * Stop leaves the stream and unsubscribes. Frames from RenderCenter.ImageChanged are copied into
 * Thumb on the UI thread, and remote camera or screen-share toggles rejoin or leave the stream.
 * The playState flag keeps the join and the subscriptions from being repeated.
 */
using System.Windows.Media;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using ELab.Widgets;
using System;
using System.Linq;
using System.Threading.Tasks;
using ManageLiteAV;
using NLog;
using Autofac;
using MeldaVex.DapperFramework.Entity;
using Caliburn.Micro;

namespace TalviRix.Client
{
    [ForModel(typeof(TrtcMaterialInfo))]
    public class TrtcMaterialViewModel : MaterialViewModel<TrtcMaterialInfo>, IPlayableMaterial
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private readonly ILifetimeScope lifetimeScope;
        private readonly HttpAccessor httpAccessor;
        private readonly TrtcAccessor trtcAccessor;
        /// <summary>
        /// Set once Play gets past its early returns and cleared by Stop. It prevents double
        /// subscription when Play runs twice, as it does on activation followed by ResetMaterials.
        /// </summary>
        private bool playState = false;

        public TrtcMaterialViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;

            httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            trtcAccessor = lifetimeScope.Resolve<TrtcAccessor>();
        }


        private TalviRix_MeetingMembersInfo memberInfo;
        public TalviRix_MeetingMembersInfo MemberInfo
        {
            get { return memberInfo; }
            set
            {
                if (Equals(memberInfo, value)) return;
                memberInfo = value;
                // Avatar is derived from MemberInfo, so its notification is raised as well.
                this.OnPropertyChanged(_ => Avatar);
                this.OnPropertyChanged(_ => MemberInfo);
            }
        }


        private MeetMemberViewModel trtcMember;
        public MeetMemberViewModel TrtcMember
        {
            get { return trtcMember; }
            set
            {
                if (Equals(trtcMember, value)) return;
                trtcMember = value;
                this.OnPropertyChanged(_ => TrtcMember);
            }
        }

        private TRTCVideoStreamType streamType;
        public TRTCVideoStreamType StreamType
        {
            get { return streamType; }
            set
            {
                if (streamType == value) return;
                streamType = value;
                // Key embeds the stream type, so it changes along with it.
                this.OnPropertyChanged(_ => Key);
                this.OnPropertyChanged(_ => StreamType);
            }
        }

        private bool haveVideo;
        public bool HaveVideo
        {
            get { return haveVideo; }
            set
            {
                if (haveVideo == value) return;
                haveVideo = value;
                // ShowThumb mirrors HaveVideo and is notified with it.
                this.OnPropertyChanged(_ => ShowThumb);
                this.OnPropertyChanged(_ => HaveVideo);
            }
        }



        private ImageSource thumb;
        public override ImageSource Thumb
        {
            get { return thumb; }
            set
            {
                if (Equals(thumb, value)) return;
                thumb = value;
                this.OnPropertyChanged(_ => Thumb);
            }
        }

        public string Avatar => MemberInfo?.joinAvatar;
        public override bool ShowThumb => HaveVideo;
        public override bool CanDeleteMaterialResource => false;

        /// <summary>
        /// Combines the stream type name with the user id. For example, TRTCVideoStreamTypeBig with
        /// user u1 gives TRTCVideoStreamTypeBigu1, so a member's camera and screen share get
        /// distinct keys. A null UserId falls back to the base key.
        /// </summary>
        public override string Key => StreamType.ToString() + (Material.UserId ?? base.Key);

        protected override MaterialViewModel CloneProtected()
        {
            // The clone copies the member and stream settings but not playState, Thumb or
            // HaveVideo, so it starts stopped and joins through its own Play.
            var result = lifetimeScope.Resolve<TrtcMaterialViewModel>();
            result.MemberInfo = MemberInfo;
            result.TrtcMember = TrtcMember;
            result.StreamType = StreamType;
            return result;
        }

        public override void LoadInfo()
        {
            // Member details come from the HTTP member list and the TRTC member from the
            // accessor's table; both are matched by Material.UserId and assigned from the first
            // match.
            httpAccessor.MeetUserMembers.Where(dd => dd.MeetMembersId == Material.UserId)
                .ForFirst(dd => MemberInfo = dd);

            trtcAccessor.MeetMembers.Where(dd => dd.Key == Material.UserId)
                .ForFirst(dd => TrtcMember = dd.Value);
        }

        #region IPlayableMaterial


        public void Play()
        {
            try
            {
                // Returns before playState is set, so a later Play can still start once TrtcMember
                // is known.
                if (TrtcMember == null) return; //目前导演端这里会为空  
                if (playState)
                    return;
                // These subscriptions are paired with the removals at the end of Stop.
                trtcAccessor.StateChanged += TrtcAccessor_StateChanged;
                trtcAccessor.RenderCenter.ImageChanged += RenderCenter_ImageChanged;
                playState = true;

                var isLocal = TrtcMember.IsLocal;
                var userId = TrtcMember.Id;
                // Joins only when the matching source is on: the camera for the big stream, or
                // screen share for the sub stream. Otherwise nothing is joined, but the current
                // image is still fetched.
                if (TrtcMember.IsCameraOn && StreamType == TRTCVideoStreamType.TRTCVideoStreamTypeBig)
                {
                    trtcAccessor.RenderCenter.Join(userId, StreamType, false);
                }
                else if (TrtcMember.IsShareScreenOn && StreamType == TRTCVideoStreamType.TRTCVideoStreamTypeSub)
                {
                    trtcAccessor.RenderCenter.Join(userId, StreamType, false);
                }

                // Uses whatever image the render center already holds for this user and stream as
                // the first frame.
                Thumb = trtcAccessor.RenderCenter.GetImage(userId, StreamType);
                HaveVideo = true;
            }
            catch (Exception e)
            {
                logger.Error("TrtcMaterialViewModel中Play()出错" + e);
            }
        }

        public void Stop()
        {
            try
            {
                if (TrtcMember == null) return; //目前导演端这里会为空  
                // Clearing playState here lets a later Play start again.
                playState = false;
                var userId = TrtcMember.Id;
                // Leave mirrors the join conditions, checked against the member's current camera
                // and share flags.
                if (TrtcMember.IsCameraOn && StreamType == TRTCVideoStreamType.TRTCVideoStreamTypeBig)
                {
                    trtcAccessor.RenderCenter.Leave(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                }
                else if (TrtcMember.IsShareScreenOn && StreamType == TRTCVideoStreamType.TRTCVideoStreamTypeSub)
                {
                    trtcAccessor.RenderCenter.Leave(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub);
                }

                Thumb = null;
                HaveVideo = false;
                // Detaching both handlers ends frame updates and state handling for this material.
                trtcAccessor.StateChanged -= TrtcAccessor_StateChanged;
                trtcAccessor.RenderCenter.ImageChanged -= RenderCenter_ImageChanged;
            }
            catch (Exception e)
            {
                logger.Error("TrtcMaterialViewModel中Stop()出错" + e);
            }
        }
        #endregion


        private void RenderCenter_ImageChanged(object sender, ImageChangedArgs args)
        {
            // Frames for other users, or for the other stream type of the same user, are ignored.
            if (args?.UserId != TrtcMember?.Id) return;
            if (args?.StreamType != StreamType) return;

            // Marshals the assignment to the UI thread through Caliburn's OnUIThread, since Thumb
            // drives bound UI.
            this.OnUIThread(() =>
            {
                Thumb = args.ImageSource;
            });
        }

        private async Task TrtcAccessor_StateChanged(object sender, TrtcStateChangedArgs ee)
        {
            try
            {
                if (ee.IsLocal) return;  //本地操作过滤
                if (TrtcMember == null) return;
                if (TrtcMember.Id != ee.UserId) return;

                var userId = TrtcMember.Id;
                switch (ee.Operate)
                {
                    case RENRILIO.Widgets.TrtcOperateType.Camera:
                        // Camera toggles matter only for the big stream; screen-share toggles,
                        // handled the same way below, matter only for the sub stream.
                        if (StreamType != TRTCVideoStreamType.TRTCVideoStreamTypeBig) return;
                        // Joins only while playing and when the source was turned on. A turn-off,
                        // or any event while not playing, leaves the stream and hides the video.
                        if (playState && ee.State)
                        {
                            trtcAccessor.RenderCenter.Join(userId, StreamType, false);
                            HaveVideo = true;
                        }
                        else
                        {
                            trtcAccessor.RenderCenter.Leave(userId, StreamType);
                            HaveVideo = false;
                        }
                        break;
                    case RENRILIO.Widgets.TrtcOperateType.ShareScreen:
                        if (StreamType != TRTCVideoStreamType.TRTCVideoStreamTypeSub) return;
                        if (playState && ee.State)
                        {
                            trtcAccessor.RenderCenter.Join(userId, StreamType, false);
                            HaveVideo = true;
                        }
                        else
                        {
                            trtcAccessor.RenderCenter.Leave(userId, StreamType);
                            HaveVideo = false;
                        }
                        break;
                }

                // Completes the Task-returning handler signature; all the work above is
                // synchronous.
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                logger.Error("TrtcMaterialViewModel中TrtcAccessor_StateChanged出错" + ex?.ToString());
            }
        }


        protected override void OnDeactivate(bool close)
        {
            // Base deactivation runs first. Playback stops only on close, so a plain deactivation
            // keeps the stream joined.
            base.OnDeactivate(close);

            if (close)
            {
                Stop();
            }
        }

        protected override void OnActivate()
        {
            // Play catches and logs its own errors, so the base activation proceeds even if
            // joining fails.
            Play();
            base.OnActivate();
        }
    }
}
