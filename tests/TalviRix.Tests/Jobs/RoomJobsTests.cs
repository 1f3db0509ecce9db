using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using MeldaVex.DapperFramework.Users;
using TalviRix.Client.Extensions;
using RENRILIO.Widgets;
using SunTaiLibrary;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using TalviRix.Framework.Interface;
using TalviRix.Framework.Models;
using TalviRix.Framework.Models.Messenger;
using TImSdk;
using Message = TImSdk.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static TalviRix.Tests.Jobs.RoomFixture;
using static TalviRix.Tests.Server.Steps;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// The collection turns off parallel runs, so no other collection runs beside these tests while
    /// they overwrite IoC and the client's settings.
    /// </summary>
    [CollectionDefinition(nameof(RoomJobsTests), DisableParallelization = true)]
    public class RoomJobsCollection { }

    /// <summary>
    /// In a meeting on the server, TRTC and IM stand-ins. Not loadable under Mono,
    /// so followed here below them: LiveBroadcastViewModel (a LiveBroadcastView field, WindowState
    /// and MessageBox calls) with its OffOnMic/MicDeviceChanged, OnOffShareScreen/Time,
    /// Invitate and InvitateViewModel.Submit (the clipboard only: no test),
    /// LocalRecording (its push-helper command is in Obs/ObsDirectorAccessorTests),
    /// PrePage/NextPage, CanClose; AttendeesViewModel (its LiveBroadcastViewModel
    /// field); ChatBoxViewModel (SendMessageInfo holds a Brush);
    /// MeetingRoom.TryIntoMeetingAsync (its MessageBox alert fails the whole method);
    /// WindowAccessor's toasts and prompts; the notice banner, whose IM group report is
    /// checked as it reaches the member. The accessor calls and socket commands those
    /// paths make are run here, each command to the member its receiver runs on. The class runs
    /// alone: it sets the client's (global) settings and IoC.
    /// </summary>
    [Collection(nameof(RoomJobsTests))]
    public class RoomJobsTests : IClassFixture<RoomFixture>
    {
        /// <summary>
        /// Created once for the class, so every test shares its host and meeting, and members made
        /// by one test stay joined for the ones after it.
        /// </summary>
        private readonly RoomFixture room;

        public RoomJobsTests(RoomFixture room) => this.room = room;

        /// <summary>
        /// A MeetingRoom whose socket handler only records what it is handed and whose network
        /// quality handler does nothing, so a test can see the room's subscription is live without
        /// running its real reactions.
        /// </summary>
        private class TestRoom : MeetingRoom
        {
            public readonly BlockingCollection<WSMessageInfo> Received = new BlockingCollection<WSMessageInfo>();
            /// <summary>
            /// The scope is the container from RoomFixture.Container, from which MeetingRoom
            /// resolves its parts.
            /// </summary>
            public TestRoom(ILifetimeScope scope) : base(scope) { }
            protected override void TrtcAccessor_RemoteNetworkQuality(object sender, NetworkQualityArgs e) { }
            protected override void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e) => Received.Add(e.Args);
        }

        private static async Task<TrtcAccessor> Entered(HttpAccessor http)
        {
            var trtc = new TrtcAccessor();
            trtc.Config("user-sig", 1400000001);
            // MeetRoomNo is cast to uint because EnterRoomAsync takes the room number that way;
            // the member's stored role becomes CustomMembers.
            Assert.True(await trtc.EnterRoomAsync((uint)http.Meeting.MeetRoomNo, http.TalviRixUser.UserGuId, (CustomMembers)http.MeetMember.meetRole));
            return trtc;
        }

        [Fact]
        public async Task Entry_sets_the_name_card_and_closing_the_room_leaves_trtc_and_the_socket()
        {
            var guest = await room.Member();
            var trtc = await Entered(guest);
            Assert.True(await guest.GroupNameCardAsync(new TalviRix_IM_SetGroupNameCard
            {
                GroupId = guest.Meeting.IMGroupId, Member_Account = guest.TalviRixUser.UserGuId, NameCard = guest.MeetMember.meetName,
            }));
            // The room is built on the guest's own container, so its handlers listen to the
            // guest's socket and TRTC.
            var screen = new TestRoom(Container(guest, trtc));
            Assert.Equal(room.Meeting.MeetTitle, screen.DisplayName);
            ((IScreen)screen).Activate();
            // A host command to the guest, received by the activated room, shows activation
            // subscribed it to the guest's socket.
            room.Host.WsSendSingle(guest.TalviRixUser.UserGuId, CustomCommand.Mic_Off);
            Assert.True(screen.Received.TryTake(out _, 5000));

            ((IScreen)screen).Deactivate(true);
            // Deactivate(true) closes the room, which must exit TRTC and empty the member list.
            Assert.Empty(trtc.MeetMembers);
            // Going offline reaches the server asynchronously, so the host's member list is polled
            // until the guest's OnlineStatus is false.
            await Until(() => !room.Host.MeetSelectSecretaryAsync(room.Meeting.MeetId).Result.Single(m => m.MeetMembersId == guest.MeetMember.MeetMembersId).OnlineStatus);
        }

        [Fact]
        public async Task A_host_mic_and_camera_command_reaches_only_that_guest_as_the_receiver_names_it()
        {
            var guest = await room.Member();
            var other = await room.Member();
            // Both inboxes are opened before any send, so the silence asserted for the other
            // member is meaningful.
            var inbox = Inbox(guest);
            var others = Inbox(other);
            // AttendeesViewModel.TurnOffMic / TurnOffCamera; LiveBroadcastViewModel turns the mic
            // or camera off on these.
            // One command at a time: under Mono the socket client may drop a frame that arrives
            // in the same read as the one before it.
            room.Host.WsSendSingle(guest.TalviRixUser.UserGuId, CustomCommand.OffMic);
            // The host sends OffMic but the guest receives Microphone_BreakOff: the receiver gets
            // the command under its own name.
            Take(inbox, CustomCommand.Microphone_BreakOff);
            room.Host.WsSendSingle(guest.TalviRixUser.UserGuId, CustomCommand.GuestCloseCamera);
            // GuestCloseCamera arrives as Camera_Off and carries the sender's role, Compere, in
            // MembersUser.
            Assert.Equal(CustomMembers.Compere, Take(inbox, CustomCommand.Camera_Off).SocketCommand.MembersUser);
            // A 300 ms wait with nothing arriving shows the command went only to the named guest.
            Assert.False(others.TryTake(out _, 300));
        }

        [Fact]
        public async Task The_mic_test_shows_the_level_and_closing_the_settings_resets_it()
        {
            var trtc = await Entered(room.Host);
            var settings = Container(room.Host, trtc).Resolve<VideoOrAudioSettingViewModel>();
            ((IScreen)settings).Activate();
            // Starting the test switches the button text to "停止"; the same button stops it again.
            settings.BtnMeetingMic();
            Assert.Equal("停止", settings.SeetingMic);
            // Simulates TRTC's microphone test callback; the level must pass straight to
            // MicVolume.
            trtc.onTestMicVolume(42);
            Assert.Equal(42u, settings.MicVolume);

            // Closing through the button must both stop the test (text back to "麦克风测试") and zero
            // the level.
            settings.BtnSettingClose();
            Assert.Equal("麦克风测试", settings.SeetingMic);
            Assert.Equal(0u, settings.MicVolume);

            // Closed by its title bar while testing, the window opens again idle.
            ((IScreen)settings).Activate();
            // The test is started again, then the screen is closed without the button;
            // deactivation alone must reset the text.
            settings.BtnMeetingMic();
            ((IScreen)settings).Deactivate(true);
            Assert.Equal("麦克风测试", settings.SeetingMic);
            trtc.ExitRoom();
        }

        [Fact]
        public async Task The_wall_shows_the_own_tile_not_a_guest_without_camera_and_a_rename_reaches_the_member()
        {
            var trtc = await Entered(room.Host);
            var wall = Container(room.Host, trtc).Resolve<LiveVideoViewModel>();
            ((IScreen)wall).Activate();
            // Only the host is in TRTC yet, so the wall holds exactly one tile, the local one,
            // active and named after the host's meeting name.
            var mine = wall.Items.Single();
            Assert.True(mine.IsLocal && mine.IsActive);
            Assert.Equal(room.Host.MeetMember.meetName, mine.DisplayName);

            var guest = await room.Member();
            // Simulates TRTC reporting the guest's arrival; the guest never opens a camera.
            trtc.onRemoteUserEnterRoom(guest.TalviRixUser.UserGuId);
            // The wall works from the host's member list, so the test first waits until the guest
            // is in it.
            await Until(() => room.Host.MeetUserMembers.Any(m => m.MeetMembersId == guest.TalviRixUser.UserGuId));
            // A short pause gives the wall time to react before asserting it added no tile.
            await Task.Delay(200);
            Assert.Empty(wall.RoomMembers.Where(t => t.UserId == guest.TalviRixUser.UserGuId));

            // The rename command sets the tile's DisplayName, which must reach its member.
            mine.DisplayName = "renamed";
            Assert.Equal("renamed", room.Host.MeetMember.meetName);
            ((IScreen)wall).Deactivate(true);
            trtc.ExitRoom();
        }

        [Fact]
        public async Task A_share_is_taken_over_by_command_and_stopped_from_the_tips_window()
        {
            var guest = await room.Member();
            var inbox = Inbox(guest);
            var trtc = await Entered(room.Host);
            var container = Container(room.Host, trtc);
            // OnOffShareScreen: another sharer is told to stop before the host shares.
            room.Host.WsSendSingle(guest.TalviRixUser.UserGuId, CustomCommand.Guest_OpenShareScreen);
            Take(inbox, CustomCommand.OverScreen);
            // Turns sharing on for the host only if off; the sub stream then belongs to the host.
            trtc.TurnShareScreen1OnIfOff(room.Host.TalviRixUser.UserGuId);
            Assert.Equal(room.Host.TalviRixUser.UserGuId, trtc.SubStreamUserId);

            // The countdown is a single instance in the container and is activated before the tips
            // window that works with it.
            var countdown = container.Resolve<TimeCountDownViewModel>();
            var tips = new ScreenSharingTipsViewModel(trtc, container.Resolve<IWindowManager>(), container.Resolve<IEventAggregator>(), room.Host, null);
            ((IScreen)countdown).Activate();
            ((IScreen)tips).Activate();
            var restored = false;
            tips.RestoreLiveBroadcast += () => restored = true;
            // Stopping from the tips window must turn sharing off, clear the sub stream owner and
            // raise RestoreLiveBroadcast so the room comes back.
            tips.BtnStopScreenSharing();
            Assert.False(trtc.IsShareScreenOn);
            Assert.Null(trtc.SubStreamUserId);
            Assert.True(restored);
            trtc.ExitRoom();
        }

        [Fact]
        public async Task The_countdown_set_by_the_director_is_what_a_share_reads()
        {
            var guest = await room.Member();
            // The director's write and the guest's read go through the same server record; 7 is
            // just a value to recognise.
            Assert.True(await room.Host.UpdateCountDownAsync(new TalviRix_CountDown { CountDown = true, CountDownTime = 7 }));
            var read = await guest.SelectCountDownAsync();
            Assert.True(read.CountDown);
            Assert.Equal(7, read.CountDownTime);
        }

        [Fact]
        public async Task Chat_crosses_between_members_once_and_recall_rejoin_mute_and_name_card_reach_them()
        {
            // This process is the guest's client (ChatBoxViewModel reads EventServer's events); the
            // host's client is another one, speaking to the IM stand-in directly.
            var guest = await room.Member();
            var group = room.Meeting.IMGroupId;
            var tim = await room.Server.ImLogin(guest);
            // The host's IM session is a separate peer, driven through room.Server.Im and polled
            // for its lines.
            var host = room.Server.ImPeer(room.Host);
            var received = new BlockingCollection<string>();
            var sent = new BlockingCollection<string>();
            var recalled = new BlockingCollection<string>();
            // received gets incoming messages, sent the results of this client's own sends,
            // recalled the recall notices.
            EventServer.sendMsgEvent += received.Add;
            EventServer.sendIM_MessageSendMsgEvent += sent.Add;
            EventServer.sendIMSeqMsgEvent += recalled.Add;
            try
            {
                // MeetingRoom sets each member's name card on entry; others see it as the sender's name.
                Assert.True(await room.Host.GroupNameCardAsync(new TalviRix_IM_SetGroupNameCard { GroupId = group, Member_Account = room.Host.TalviRixUser.UserGuId, NameCard = "Host card" }));
                tim.TIMMsgSendTextMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "hello", 0);
                // The send result is the sent message as JSON; its Message_Seq is the group
                // sequence it got.
                var hello = JsonConvert.DeserializeObject<Message>(TakeEvent(sent));
                tim.TIMMsgSendImageMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "Vimx_BQ_Image/1.png", 0);
                // Two sends in a row get consecutive sequence numbers, e.g. 5 then 6.
                Assert.Equal(hello.Message_Seq + 1, JsonConvert.DeserializeObject<Message>(TakeEvent(sent)).Message_Seq);
                // Host lines start with "recv " followed by a JSON message list; the first message
                // of each of the two lines is kept, in order.
                var atHost = room.Server.ImPollUntil(host, "recv", 2).Where(l => l.StartsWith("recv ")).Select(l => JsonConvert.DeserializeObject<List<Message>>(l.Substring(5))[0]).ToList();
                Assert.Equal(new[] { hello.Message_Seq, hello.Message_Seq + 1 }, atHost.Select(m => m.Message_Seq));
                Assert.Equal("hello", ((TextElem)atHost[0].Message_Elem_Array[0]).Text_Elem_Content);
                Assert.Equal("Vimx_BQ_Image/1.png", ((ImageElem)atHost[1].Message_Elem_Array[0]).Image_Elem_Thumb_Url);

                // HostSays returns the IM result code; 0 is success.
                Assert.Equal(0, HostSays(host, group, "hi"));
                var hi = JsonConvert.DeserializeObject<List<Message>>(TakeEvent(received))[0];
                Assert.Equal("hi", ((TextElem)hi.Message_Elem_Array[0]).Text_Elem_Content);
                // The nick name the guest sees is the host's group name card set above.
                Assert.Equal("Host card", hi.Message_Sender_Profile.User_Profile_Nick_Name);
                // The host's message produced no send result on the guest's side.
                Assert.Empty(sent);

                // ChatBoxViewModel.Withdraw: the recall reaches the member's chat.
                Assert.True(await room.Host.GroupUndoAsync(new TalviRix_IM_GroupUndo { GroupId = group, MessageSeq = (int)hello.Message_Seq }));
                // The recall notice is a JSON array whose first entry names the recalled message
                // by message_locator_seq.
                Assert.Equal(hello.Message_Seq, (ulong)JArray.Parse(TakeEvent(recalled))[0]["message_locator_seq"]);

                // Leaving quits the group (LiveBroadcastViewModel); entering again (JoinMeetingAsync) puts the member back.
                Assert.Equal(0, tim.TIMGroupQuit(group).Code);
                // Sent after quitting the group, so it must not reach the host.
                tim.TIMMsgSendTextMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "gone", 0);
                await Join(guest, room.Meeting);
                tim.TIMMsgSendTextMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "back", 0);
                // After rejoining through JoinMeetingAsync, a send goes out again.
                Assert.Contains("\"back\"", TakeEvent(sent));
                var back = room.Server.ImPollUntil(host, "recv");
                // Only one "recv" line reaches the host, and it holds "back", so "gone" never
                // crossed.
                Assert.Contains("\"back\"", back.Single(l => l.StartsWith("recv ")));

                // ChatBoxViewModel.NoSpeaking: a muted member's sends do not go out; the next tip shows nothing crossed.
                Assert.True(await room.Host.GroupBannedAsync(new TalviRix_IM_GroupBanned { GroupId = group, Account = guest.TalviRixUser.UserGuId, ShutUpTime = 600 }));
                tim.TIMMsgSendTextMsg(group, TIMConvType.TIM_CONV_TYPE_GROUP, "muted", 0);
                // Changing the guest's name card makes the host receive a tips line, which marks
                // how far the host's stream has been read.
                Assert.True(await room.Host.GroupNameCardAsync(new TalviRix_IM_SetGroupNameCard { GroupId = group, Member_Account = guest.TalviRixUser.UserGuId, NameCard = "Guest card" }));
                var after = new List<string>();
                while (!after.Any(l => l.Contains("Guest card"))) after.AddRange(room.Server.ImPollUntil(host, "tips"));
                // Up to that tip no "recv" line came, and 615 shows no send result either: the
                // muted text neither went out nor reported success.
                Assert.DoesNotContain(after, l => l.StartsWith("recv "));
                Assert.Empty(sent);
            }
            finally
            {
                // Removed whatever happened, since the events are static and would otherwise reach
                // the next test's collections.
                EventServer.sendMsgEvent -= received.Add;
                EventServer.sendIM_MessageSendMsgEvent -= sent.Add;
                EventServer.sendIMSeqMsgEvent -= recalled.Add;
            }
        }

        /// <summary>The host's client sends a text to the group; the result code.</summary>
        private int HostSays(string host, string group, string text) =>
            room.Server.Im("send", new { session = host, conv_id = group, conv_type = 2, message = new { message_elem_array = new[] { new { elem_type = 0, text_elem_content = text } } } }).Code;

        /// <summary>
        /// Waits up to five seconds for one event string and fails the test with "no event" if none
        /// comes.
        /// </summary>
        private static string TakeEvent(BlockingCollection<string> events)
        {
            Assert.True(events.TryTake(out var json, 5000), "no event");
            return json;
        }

        [Fact]
        public void The_empty_message_warning_reaches_the_active_rooms_toast()
        {
            // A fresh TrtcAccessor suffices: only the event aggregator and the room's message
            // handler are exercised.
            var container = Container(room.Host, new TrtcAccessor());
            var events = container.Resolve<IEventAggregator>();
            var screen = new TestRoom(container);
            ((IScreen)screen).Activate();
            // As ChatBoxViewModel.MessageSending publishes it. The toast's MessageWindow is WPF,
            // which Mono cannot load: the throw shows the room's handler got as far as the toast.
            Assert.Throws<FileNotFoundException>(() => events.PublishOnUIThread(new MessageShow("输入框不能为空")));
            ((IScreen)screen).Deactivate(false);
            // The same warning no longer throws, showing an inactive room stops handling it.
            events.PublishOnUIThread(new MessageShow("输入框不能为空"));
        }

        [Fact]
        public async Task A_sent_notice_is_listed_newest_first_and_reaches_the_members_banner()
        {
            // A signed-in IM member in this process is needed for group system messages to reach
            // EventServer.
            await room.Server.ImLogin(await room.Member());
            var banner = new BlockingCollection<string>();
            EventServer.sendIM_MessageGroupSystemMsgEvent += banner.Add;
            try
            {
                var informs = Container(room.Host, new TrtcAccessor()).Resolve<InformsViewModel>();
                // With an empty Entry the send is not allowed.
                Assert.False(informs.CanMessageSending);
                foreach (var text in new[] { "first", "second" })
                {
                    informs.Entry = text;
                    Assert.True(informs.CanMessageSending);
                    informs.MessageSending();
                    // Sending completes asynchronously; Entry is cleared once it has, so the test
                    // waits for that before reading the banner.
                    await Until(() => informs.Entry == "");
                    // What LiveBroadcastViewModel shows as InformsText.
                    var report = JsonConvert.DeserializeObject<List<Message>>(TakeEvent(banner))[0].Message_Elem_Array[0];
                    // The group report's user data carries the notice text.
                    Assert.Equal(text, ((GroupReportElem)report).Group_Report_Elem_User_Data);
                }
                // After sending "first" then "second", the list shows the newer first.
                Assert.Equal(new[] { "second", "first" }, informs.Messages.Select(m => m.Message));
            }
            finally
            {
                EventServer.sendIM_MessageGroupSystemMsgEvent -= banner.Add;
            }
        }

        [Fact]
        public async Task Rename_move_to_top_and_host_hand_over_reach_server_and_members()
        {
            var guest = await room.Member();
            var inbox = Inbox(guest);
            var id = guest.TalviRixUser.UserGuId;
            var host = room.Host;
            // The new name is stored on the server, then broadcast; the guest receives it as
            // Rename with the name in ReNameInfos.
            Assert.True(await host.UpdateUserMeetingNickNameAsync(new TalviRix_NickName { MeetId = room.Meeting.MeetId, GuestGuid = id, MeetingNickName = "new name" }));
            host.WsSendAllUpdateReName(CustomCommand.GuestModifyName, id, "new name");
            Assert.Equal("new name", Take(inbox, CustomCommand.Rename).ReNameInfos.Name);

            // Refreshes the host's ordered member list before reading positions.
            await host.MeetSelectSecretaryAsync(room.Meeting.MeetId);
            var order = host.OrderedMeetMembers.Select(m => m.MeetMembersId).ToList();
            var at = order.IndexOf(id);
            // Passes the meeting, the current first member, the guest's previous and next
            // neighbours (null when the guest is last) and the guest. With order [a, b, g], at is
            // 2: first a, previous b, next null since 3 is not below 3. The guest is assumed not
            // to be first, as at - 1 must exist.
            await host.Guest1SetTopAsync(room.Meeting.MeetId, order[0], order[at - 1], id, at + 1 < order.Count ? order[at + 1] : null);
            host.WsSendAllGuestTop(id);
            Assert.Equal(id, Take(inbox, CustomCommand.GuestTop).SocketCommand.OperatingUserGuid.Single());
            // Re-read from the server, the guest is now first and carries the new name.
            await host.MeetSelectSecretaryAsync(room.Meeting.MeetId);
            Assert.Equal(id, host.OrderedMeetMembers[0].MeetMembersId);
            Assert.Equal("new name", host.OrderedMeetMembers[0].meetName);

            // AssignMaster: the server hands the host role on, then both rejoin to read their roles.
            Assert.True(await host.ToastMasterAssignAsync(new TalviRixUserToastMaster { MeetId = room.Meeting.MeetId, UserGuid = host.TalviRixUser.UserGuId, UserGuidAssign = id }));
            host.WsSendSingle(id, CustomCommand.AssignMaster);
            Take(inbox, CustomCommand.ChangeDirector);
            try
            {
                // Roles are only read on joining, so both rejoin to see the swap.
                Assert.NotEqual(CustomMembers.Compere, (await Join(host, room.Meeting)).GetMemberRole());
                Assert.Equal(CustomMembers.Compere, (await Join(guest, room.Meeting)).GetMemberRole());
            }
            finally
            {
                // Hands the role back and rejoins the host, so later tests still find the
                // fixture's host as Compere.
                Assert.True(await guest.ToastMasterAssignAsync(new TalviRixUserToastMaster { MeetId = room.Meeting.MeetId, UserGuid = id, UserGuidAssign = host.TalviRixUser.UserGuId }));
                await Join(host, room.Meeting);
            }
        }

        [Fact]
        public async Task A_link_mic_request_is_listed_and_refusing_it_removes_it_here_and_on_the_server()
        {
            var guest = await room.Member();
            var phone = guest.TalviRixUser.UserPhone;
            // The guest's request is stored on the server, where the host can list it.
            Assert.True(await guest.LinkTheMicMeetingsAsync(new TalviRix_EvenMichaelInfo { MeetId = room.Meeting.MeetId, EvenName = "g", EvenPhone = phone }));
            Assert.Contains(await room.Host.SelectLinkTheMicMeetingsAsync(room.Meeting.MeetId), m => m.EvenPhone == phone);

            var list = Container(room.Host, new TrtcAccessor()).Resolve<EvenMichaelPersonnelViewModel>();
            // The socket notification of an opened request is handled as the room would pass it
            // on, adding one waiting entry.
            list.Handle(new EvenMichaelNotification("g", phone, EvenMichaelNotification.EvenState.Open));
            var request = list.MyMeetings.Single();
            // A new request waits for the host's decision (等待结果).
            Assert.Equal(CustomEvenStatus.等待结果, request.EvenCheckStatus);
            list.RefuseMichael(request);
            Assert.Empty(list.MyMeetings);
            // Refusing removes the entry at once; the server side is polled until the request is
            // gone.
            await Until(() => !room.Host.SelectLinkTheMicMeetingsAsync(room.Meeting.MeetId).Result.Any(m => m.EvenPhone == phone));
        }

        [Fact]
        public async Task A_request_held_by_the_server_is_listed_for_the_host_and_counted()
        {
            var guest = await room.Member();
            var phone = guest.TalviRixUser.UserPhone;
            Assert.True(await guest.LinkTheMicMeetingsAsync(new TalviRix_EvenMichaelInfo { MeetId = room.Meeting.MeetId, EvenName = "g", EvenPhone = phone }));
            var list = Container(room.Host, new TrtcAccessor()).Resolve<EvenMichaelPersonnelViewModel>();
            // -1 marks that no EvenMichaelCount change has been seen yet.
            var count = -1;
            list.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(list.EvenMichaelCount)) count = list.EvenMichaelCount; };
            // LiveBroadcastViewModel.LoadMeetingsAsync, run when the host opens the list.
            list.EvenMichaelInfos = await room.Host.SelectLinkTheMicMeetingsAsync(room.Meeting.MeetId);
            Assert.Contains(list.MyMeetings, m => m.EvenPhone == phone);
            Assert.Equal(list.MyMeetings.Count, count);
        }

        [Fact]
        public async Task A_page_turn_sends_the_visible_members_to_the_director_under_the_consoles_name()
        {
            var director = await room.Member();
            var inbox = Inbox(director);
            var visible = new[] { "m1", "m2" };
            // The page turn sends Page with the visible member ids; the director receives it as
            // UpdateLeader carrying the same ids, in the same order.
            room.Host.WsSendPageSingle(director.TalviRixUser.UserGuId, CustomCommand.Page, visible);
            Assert.Equal(visible, Take(inbox, CustomCommand.UpdateLeader).SocketCommand.OperatingUserGuid);
        }
    }
}
