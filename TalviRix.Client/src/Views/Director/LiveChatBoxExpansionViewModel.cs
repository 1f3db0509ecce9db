/*
 * Keeps a bindable list of chat rows driven by three static EventServer events that the
 * constructor subscribes to. Incoming pushes add left-side rows, and the IM send callback adds a
 * right-side row for the local member. The custom-message callback removes the row whose sequence
 * id it reports. Sender names come from the meeting member list held by HttpAccessor, with the
 * sender profile nickname as the fallback, and closing is refused while the director center screen
 * is active.
 */
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using Caliburn.Micro;
using TalviRix.Framework.Helpers;
using TalviRix.Framework.Interface;
using TalviRix.Framework.Models;
using MeldaVex.DapperFramework.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using TImSdk;

namespace TalviRix.Client.Views.Director
{
    public class LiveChatBoxExpansionViewModel : Conductor<Screen>.Collection.AllActive
    {
        private readonly HttpAccessor httpAccessor;
        public BindableCollection<SendMessageInfo> Messages { get; } = new BindableCollection<SendMessageInfo>();

        public LiveChatBoxExpansionViewModel(HttpAccessor httpAccessor)
        {
            // The handlers read httpAccessor only when an event fires, not while subscribing, so
            // it need not be set yet.
            Subscription();
            this.httpAccessor = httpAccessor;
        }

        public event EventHandler<ViewLoadedEventArgs<LiveChatBoxExpansionView>> ViewLoaded;

        DirectorCenterViewModel _DirectorCenterScreen;

        public DirectorCenterViewModel DirectorCenterScreen
        {
            get => _DirectorCenterScreen;
            internal set
            {
                // Assigning the same instance again, or null over null, raises no change
                // notification.
                if (Equals(_DirectorCenterScreen, value))
                    return;
                _DirectorCenterScreen = value;
                NotifyOfPropertyChange(nameof(DirectorCenterScreen));
            }
        }
        /// <summary>
        /// Reads through to httpAccessor on each access, so it always reflects the accessor's
        /// current member.
        /// </summary>
        public TalviRix_MeetingMembersInfo MeetMember => httpAccessor.MeetMember;
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // View is null when the loaded view is not a LiveChatBoxExpansionView, because the
            // cast uses as.
            ViewLoaded?.Invoke(this, new ViewLoadedEventArgs<LiveChatBoxExpansionView>() { View = view as LiveChatBoxExpansionView });
        }

        public List<TalviRix_MeetingMembersInfo> MeetUserMembers
        {
            get => httpAccessor.MeetUserMembers;
        }

        public void Subscription()
        {
            // 监听收到消息的推送
            EventServer.Director_sendMsgEvent += EventServer_Director_sendMsgEvent;

            //自定义消息发送成功时发送回调
            EventServer.Director_sendIMSeqMsgEvent += EventServer_Director_sendIMSeqMsgEvent;

            //im消息发送回调
            EventServer.Director_sendIM_MessageSendMsgEvent += EventServer_Director_sendIM_MessageSendMsgEvent;
        }

        /// <summary>
        /// IM消息发送
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_Director_sendIM_MessageSendMsgEvent(string json_msg_array)
        {
            // The payload is deserialized as a single Message. Its sequence number becomes the row
            // key that the custom-message callback later matches.
            TImSdk.Message message = JsonConvert.DeserializeObject<TImSdk.Message>(json_msg_array);
            var MessageSeqId = message.Message_Seq.ToString();
            var sender = message.Message_Sender.ToString();

            //添加到消息集合
            SendMessageInfo sentMessage = new SendMessageInfo()
            {
                NickName = MeetMember.meetName,
                MessageSeqId = MessageSeqId,
                GuId_Message_Sender = sender,
                Location = CustomLocation.Right.ToString()
            };

            // Only the first element is checked. An empty element array gives null, and null or a
            // non-text first element adds no row.
            var item = message.Message_Elem_Array.FirstOrDefault();
            if (item is TextElem txtElem)
            {
                // The row is added only after its text is set. It sits on the right, named with
                // the local member's meeting name.
                sentMessage.SendTaskMessage = txtElem.Text_Elem_Content;
                Messages.Add(sentMessage);
            }
        }

        /// <summary>
        /// 自定义消息发送
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_Director_sendIMSeqMsgEvent(string json_msg_array)
        {
            // The payload is parsed as a JSON array and only its first entry's message_locator_seq
            // is used, so an empty array makes the [0] index throw. Rows whose MessageSeqId equals
            // it go to ForFirst for removal; for example, a seq of 42 targets the right-side row
            // added with MessageSeqId "42".
            var MessInfo = (JArray)JsonConvert.DeserializeObject(json_msg_array);
            var messInfoSeq = MessInfo[0]["message_locator_seq"].ToString();
            Messages.Where(x => x.MessageSeqId == messInfoSeq).ForFirst(s => Messages.Remove(s));
        }

        /// <summary>
        /// 接收消息的推送
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_Director_sendMsgEvent(string json_msg_array)
        {
            string Location;
            // One push may carry several messages, e.g. after reconnecting; each gets its own row.
            var Messages_Json = JsonConvert.DeserializeObject<List<TImSdk.Message>>(json_msg_array);
            foreach (var Message_Json in Messages_Json)
            {
                var message = "";
                // Indexing [0] throws on an empty element array. The first element only decides
                // the kind, while the loops below read every element of that kind.
                var firstElem = Message_Json.Message_Elem_Array[0];
                var userguid = Message_Json.Message_Sender.ToString();

                var MessageSeqID = Message_Json.Message_Seq.ToString();

                var taskImage = "";
                // The first element decides the kind. A text message joins its text elements in
                // order; an image message shows its last thumbnail.
                if (firstElem.Elem_Type == TIMElemType.Text)
                {
                    // For the text elements "Hi" and " there", the message becomes "Hi there".
                    // Image elements in a text message are ignored, as are text elements in an
                    // image message.
                    foreach (var msg in Message_Json.Message_Elem_Array.OfType<TextElem>())
                    {
                        message += msg.Text_Elem_Content.ToString();
                    }
                }
                else if (firstElem.Elem_Type == TIMElemType.Image)
                {
                    foreach (var msg in Message_Json.Message_Elem_Array.OfType<ImageElem>())
                    {
                        taskImage = msg.Image_Elem_Thumb_Url.ToString();
                    }
                }
                else
                {
                    // Any other first element type adds no row for this message, and the loop
                    // moves on to the next one.
                    continue;
                }
                // Matches the sender id against MeetMembersId. The wrapper is built only to read
                // NickName from the first match.
                var MeetUserMemberQuery = MeetUserMembers.Where(n => n.MeetMembersId == userguid.ToString()).Select(n => new ChatBoxImMeetingMember(n));
                var chatMember = MeetUserMemberQuery.FirstOrDefault();
                string NickName = null;
                if (chatMember != null)
                {
                    NickName = chatMember.NickName;
                }
                else
                {
                    // Senders who are not in the member list fall back to the nickname in the
                    // message's sender profile.
                    NickName = Message_Json.Message_Sender_Profile.User_Profile_Nick_Name.ToString();
                }
                // Received text goes into ReceiveTaskMessage and the row is placed on the left.
                // TaskImage stays empty for text messages, and the text stays empty for image
                // messages.
                SendMessageInfo sendMessageInfo = new SendMessageInfo()
                {
                    ReceiveTaskMessage = message,
                    NickName = NickName,
                    MessageSeqId = MessageSeqID,
                    GuId_Message_Sender = userguid,
                    Location = CustomLocation.Left.ToString(),
                    TaskImage = taskImage
                };
                Messages.Add(sendMessageInfo);
            }
        }

        /// <summary>
        /// While DirectorCenterScreen is active, the close is refused; otherwise the conductor's
        /// own check decides.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            if (DirectorCenterScreen.IsActive)
            {
                callback(false);
            }
            else
            {
                base.CanClose(callback);
            }
        }
    }
}
