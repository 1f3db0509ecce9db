/*
 * Shows and drives a meeting's group chat. Three static IM SDK events on EventServer feed it:
 * received messages, the callback for the local user's own text, and removal by sequence number.
 * Each becomes a SendMessageInfo row in Messages, placed Left for other people and Right for the
 * local user. Outgoing text and emoji images go straight to the meeting's IM group through
 * TImSdkService, and text is also posted to the server through HttpAccessor. Withdraw and mute
 * requests also go through HttpAccessor. A local mute is enforced by a one-second DispatcherTimer
 * that turns CanMessageSending back on after NoSpeakingTime ticks; the timer is only created in
 * OnActivate, so LocalNoSpeaking needs the screen to have been activated first.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Framework.Interface;
using TalviRix.Framework.Models;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using TImSdk;
using NLog;
using TalviRix.Client.Models;
using TalviRix.Framework.Models.Messenger;
using TalviRix.Framework.Helpers;

namespace TalviRix.Client
{
    public class ChatBoxViewModel : Screen
    {
        /// <summary>
        /// Used only by MessageSending, to publish a MessageShow when the input box is empty.
        /// </summary>
        protected readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Source of the meeting, user and member data below and of every server request this view
        /// model makes.
        /// </summary>
        private readonly HttpAccessor httpAccessor;
        /// <summary>
        /// 判断当前登录人是不是主持人或导播
        /// </summary>
        bool _IsCompereOrDirector = false;
        /// <summary>
        /// 定时器,控制禁言
        /// </summary>
        System.Windows.Threading.DispatcherTimer TimerRelease;
        /// <summary>
        /// 所有聊天记录
        /// </summary>
        public BindableCollection<SendMessageInfo> Messages { get; } = new BindableCollection<SendMessageInfo>();
        /// <summary>
        /// 表情集合
        /// </summary>
        public BindableCollection<Expression> ExpressionList { get; } = new BindableCollection<Expression>();
        /// <summary>
        /// Subscribing here rather than in OnActivate means rows are added to Messages from
        /// construction on, even before the screen is first shown.
        /// </summary>
        public ChatBoxViewModel(IEventAggregator eventAggregator, HttpAccessor httpAccessor)
        {
            this.httpAccessor = httpAccessor;
            this.eventAggregator = eventAggregator;
            Subscription();
        }
        /// <summary>
        /// IM可否发言
        /// </summary>
        private bool _canSendMsg = true;
        /// <summary>
        /// Bound to the UI to block sending; false only while a local mute runs, between
        /// LocalNoSpeaking and the tick that ends it.
        /// </summary>
        public bool CanMessageSending
        {
            get
            {
                return _canSendMsg;
            }
            set
            {
                if (_canSendMsg == value)
                    return;

                _canSendMsg = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanMessageSending)));
            }
        }
        /// <summary>
        /// 禁言时间
        /// </summary>
        private int _noSpeakingTime = 10;
        /// <summary>
        /// Counted in timer ticks of one second, so the default 10 gives a mute of about ten
        /// seconds. The Tick handler reads it on every tick, so a change during a mute moves its
        /// end.
        /// </summary>
        public int NoSpeakingTime
        {
            get
            {
                return _noSpeakingTime;
            }
            set
            {
                if (_noSpeakingTime == value)
                    return;

                _noSpeakingTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NoSpeakingTime)));
            }
        }
        /// <summary>
        /// 返回是否为主持人或导播的值
        /// </summary>
        public bool IsCompereOrDirector
        {
            get
            {
                return _IsCompereOrDirector;
            }
            set
            {
                if (_IsCompereOrDirector == value)
                    return;

                _IsCompereOrDirector = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCompereOrDirector)));
            }
        }
        /// <summary>
        /// 会议信息
        /// </summary>
        public TalviRix_Meeting Meeting
        {
            get
            {
                // Read live from httpAccessor on every access; MessageSending returns early when
                // it is null, while Withdraw, NoSpeaking and ImgSending use it directly.
                return httpAccessor.Meeting;
            }
        }
        /// <summary>
        /// 用户信息
        /// </summary>
        public TalviRix_User RenrilioUser
        {
            get
            {
                return httpAccessor.TalviRixUser;
            }
        }
        /// <summary>
        /// 与会人列表信息
        /// </summary>
        public List<TalviRix_MeetingMembersInfo> MeetUserMembers
        {
            get
            {
                return httpAccessor.MeetUserMembers;
            }
        }
        /// <summary>
        /// The local user's member record; its meetName is the nickname on every Right-hand row
        /// this class adds.
        /// </summary>
        public TalviRix_MeetingMembersInfo MeetMember
        {
            get
            {
                return httpAccessor.MeetMember;
            }
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        private string _SendMessage;
        public string SendMessage
        {
            get
            {
                return _SendMessage;
            }
            set
            {
                // Ordinal comparison, so only an exact text change notifies the view; setting it
                // to "" after a send is what clears the input box.
                if (string.Equals(_SendMessage, value,StringComparison.Ordinal))
                    return;

                _SendMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SendMessage)));
            }
        }
        /// <summary>
        /// 表情开启与关闭
        /// </summary>
        private bool _ExpressionSwitch = false;
        public bool ExpressionSwitch
        {
            get
            {
                return _ExpressionSwitch;
            }
            set
            {
                if (_ExpressionSwitch == value)
                    return;

                _ExpressionSwitch = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ExpressionSwitch)));
            }
        }
        /// <summary>
        /// 发送者禁言（本地）
        /// </summary>
        public void LocalNoSpeaking()
        {
            // The counter must be reset before starting, because a finished mute leaves TickCount
            // at NoSpeakingTime and the next tick would end the new mute at once.
            CanMessageSending = false;
            TickCount = 0;
            TimerRelease.Start();
        }
        /// <summary>
        /// Seconds elapsed in the current mute, shared by LocalNoSpeaking, which resets it, and the
        /// Tick handler, which advances it.
        /// </summary>
        int TickCount = 0;
        /// <summary>
        /// The timer is created on the dispatcher so the Tick handler can set CanMessageSending, which is
        /// bound to the UI, without marshalling. A new timer is built on every activation, and a mute
        /// still running when the screen was left goes on counting.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            //计时器
            TimerRelease = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            TimerRelease.Tick += (sender, e) =>
            {
                TickCount++;
                // With NoSpeakingTime 10, the tenth tick makes TickCount 10, sending is enabled
                // again and the timer stops. Using >= means that lowering NoSpeakingTime below the
                // elapsed count still ends the mute on the next tick.
                if (TickCount >= NoSpeakingTime)
                {
                    CanMessageSending = true;
                    TimerRelease.Stop();
                }
            };
            if (!CanMessageSending)
            {
                TimerRelease.Start();
            }
        }
        /// <summary>
        /// The timer is stopped when the screen is left; OnActivate starts a running mute again.
        /// Closing also drops the IM event handlers that Subscription added.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            TimerRelease.Stop();
            if (close)
            {
                EventServer.sendMsgEvent -= Server_sendMsgEvent;
                EventServer.sendIMSeqMsgEvent -= EventServer_sendIMSeqMsgEvent;
                EventServer.sendIM_MessageSendMsgEvent -= EventServer_sendIM_MessageSendMsgEvent;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// 撤回
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task Withdraw(SendMessageInfo message)
        {
            // MessageSeqId is held as a string and converted for the request; a non-numeric value
            // makes Convert.ToInt32 throw a FormatException before anything is sent.
            TalviRix_IM_GroupUndo rq = new TalviRix_IM_GroupUndo
            {
                GroupId = Meeting.IMGroupId,
                MessageSeq = Convert.ToInt32(message.MessageSeqId)
            };

            // Messages is not changed here; the row stays until some event removes it.
            await httpAccessor.GroupUndoAsync(rq);
        }
        /// <summary>
        /// 禁言
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public async Task NoSpeaking(SendMessageInfo message, int time)
        {
            // A missing message or a non-positive duration sends nothing. Any positive time is
            // passed on unchanged as ShutUpTime.
            if (message == null)
                return;

            if (time <= 0)
                return;

            TalviRix_IM_GroupBanned rq = new TalviRix_IM_GroupBanned
            {
                GroupId = Meeting.IMGroupId,
                Account = message.GuId_Message_Sender,
                ShutUpTime = time
            };
            // The server ban comes first, so if GroupBannedAsync throws, the websocket push to the
            // muted sender is never sent.
            await httpAccessor.GroupBannedAsync(rq);
            //websocket禁言推送
            httpAccessor.WsSendUserShutUp(message.GuId_Message_Sender, CustomCommand.ShutUp);
        }
        /// <summary>
        /// 解除禁言
        /// </summary>
        /// <param name="smi"></param>
        /// <returns></returns>
        public void RelieveNoSpeaking(SendMessageInfo smi)
        {
            if (smi == null)
                return;
        }
        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="e"></param>
        public void ContextMenuOpening(ContextMenuEventArgs e)
        {
            // Marking the event handled stops WPF from opening the menu, so the moderation actions
            // in it can only be reached when IsCompereOrDirector is true.
            if (IsCompereOrDirector == false)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 表情开关
        /// </summary>
        public void BtnExpression()
        {
            //每点击一次需要先清空之前添加的
            ExpressionList.Clear();
            FileInfo[] files;
            string path = AppDomain.CurrentDomain.BaseDirectory + "Resources\\emo";
            DirectoryInfo theFoder = new DirectoryInfo(path);
            // If the folder is missing, the list stays empty but the panel still opens below.
            if (theFoder.Exists)
            {
                files = theFoder.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    Expression expression = new Expression
                    {
                        ExpressionPath = fileInfo.FullName,
                        ExpressionToolTip = fileInfo.Name.Remove(fileInfo.Name.LastIndexOf("."))
                    };
                    ExpressionList.Add(expression);
                }

            }
            // ImgSending sets this back to false after a picture is sent.
            ExpressionSwitch = true;
        }
        /// <summary>
        /// 订阅
        /// </summary>
        public void Subscription()
        {
            // These handlers are added to static events; OnDeactivate removes them when the
            // screen closes.
            EventServer.sendMsgEvent += new DelSendMsg(Server_sendMsgEvent);//收到的信息
            EventServer.sendIMSeqMsgEvent += new IMSeqSendMsg(EventServer_sendIMSeqMsgEvent);
            EventServer.sendIM_MessageSendMsgEvent += new IM_MessageSendMsg(EventServer_sendIM_MessageSendMsgEvent);
        }
        /// <summary>
        /// yes中信息
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_sendIM_MessageSendMsgEvent(string json_msg_array)//回调yes中信息
        {
            // This callback carries a single message object, unlike the array that
            // Server_sendMsgEvent receives.
            TImSdk.Message message = JsonConvert.DeserializeObject<TImSdk.Message>(json_msg_array);
            String m_message_seq = message.Message_Seq.ToString();
            String m_message_sender = message.Message_Sender.ToString();
            SendMessageInfo sendMessageInfo = new SendMessageInfo
            {
                NickName = MeetMember.meetName,
                MessageSeqId = m_message_seq,
                GuId_Message_Sender = m_message_sender,
                Location = CustomLocation.Right.ToString()
            };
            // Only a first element that is text adds a row. FirstOrDefault on an empty array gives
            // null and the cast then fails, so nothing is added. Image sends get their row
            // directly in ImgSending.
            var firstElem = message.Message_Elem_Array.FirstOrDefault();
            TextElem textElem = firstElem as TextElem;
            if (textElem != null)
            {
                sendMessageInfo.SendTaskMessage = textElem.Text_Elem_Content;
                Messages.Add(sendMessageInfo);
                // The input box is cleared here, when the SDK reports the text, not in
                // MessageSending after the send call.
                SendMessage = "";
            }
        }
        /// <summary>
        /// ChatBoxOnlyRead也能收到消息
        /// 删除发送失败数据
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void EventServer_sendIMSeqMsgEvent(string json_msg_array)
        {
            JArray jarr = (JArray)JsonConvert.DeserializeObject(json_msg_array);
            // Only the first entry of the array is read, and its seq is compared as a string with
            // each row's MessageSeqId.
            var messInfoSeq = jarr[0]["message_locator_seq"].ToString();
            Messages.Where(x => x.MessageSeqId == messInfoSeq).ForFirst(s => Messages.Remove(s));
        }
        /// <summary>
        /// 收到信息
        /// </summary>
        /// <param name="json_msg_array"></param>
        private void Server_sendMsgEvent(string json_msg_array)
        {
            // Rows are added in the order the array lists the messages.
            var message = JsonConvert.DeserializeObject<List<TImSdk.Message>>(json_msg_array);
            // One push may carry several messages, e.g. after reconnecting; each gets its own row.
            foreach (var msg in message)
            {
                string messInfo = "";
                // Message type is decided by the first element only. A text message joins its text
                // elements; an image message shows its last image.
                var elem = msg.Message_Elem_Array[0];
                var userguid = msg.Message_Sender.ToString();
                string messInfoSeq = msg.Message_Seq.ToString();
                string image = "";
                if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_TEXT)
                {
                    foreach (TextElem textElem in msg.Message_Elem_Array.OfType<TextElem>())
                    {
                        // Text elements are joined with no separator: "Hi" and "there" become
                        // "Hithere".
                        messInfo += textElem.Text_Elem_Content.ToString();
                    }
                }
                else if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_IMAGE)
                {
                    foreach (ImageElem imageElem in msg.Message_Elem_Array.OfType<ImageElem>())
                    {
                        image = imageElem.Image_Elem_Thumb_Url.ToString();
                    }
                }
                else
                {
                    // Messages of other element types add no row at all.
                    continue;
                }
                // The sender is looked up among the meeting's members by id string. If there are
                // several matches, the first is used; if there is none, the IM profile nickname is
                // used instead.
                var senderMembers = (from n in MeetUserMembers
                            where n.MeetMembersId == userguid.ToString()
                            select new Models.ChatBoxImMeetingMember(n));
                var senderMember = senderMembers.FirstOrDefault();
                string nickname;
                if (senderMember != null)
                {
                    nickname = senderMember.NickName;
                }
                else
                {
                    nickname = msg.Message_Sender_Profile.User_Profile_Nick_Name.ToString();
                }
                // Rows from other people fill ReceiveTaskMessage and sit on the Left, while the
                // local user's rows fill SendTaskMessage and sit on the Right.
                SendMessageInfo sendMessageInfo = new SendMessageInfo
                {
                    ReceiveTaskMessage = messInfo,
                    NickName = nickname,
                    MessageSeqId = messInfoSeq,
                    GuId_Message_Sender = userguid,
                    Location = CustomLocation.Left.ToString(),
                    TaskImage = image
                };
                Messages.Add(sendMessageInfo);
            }
        }
        /// <summary>
        /// 图片发送
        /// </summary>
        /// <param name="expression"></param>
        public void ImgSending(Expression expression)
        {
            try
            {
                string meetingGuid = Meeting.IMGroupId;
                // The emoji file's local path is sent as an image message to the meeting's IM
                // group.
                TImSdk.DoTIMResult m_Result = TImSdk.TImSdkService.GetInstance.TIMMsgSendImageMsg(meetingGuid, TIMConvType.TIM_CONV_TYPE_GROUP, expression.ExpressionPath, 0);
                // The row is added at once with the local file path and no MessageSeqId, without
                // waiting for any callback.
                SendMessageInfo sendMessageInfo = new SendMessageInfo
                {
                    NickName = MeetMember.meetName,
                    Location = CustomLocation.Right.ToString(),
                    TaskImage = expression.ExpressionPath,
                };
                Messages.Add(sendMessageInfo);
                ExpressionSwitch = false;
            }
            catch (Exception e)
            {
                // If the SDK call throws, no row is added and the emoji panel stays open.
                logger.Error(e);
            }

        }
        /// <summary>
        /// 信息发送
        /// </summary>
        public async Task MessageSending()
        {
            // With no meeting loaded the call does nothing; an empty box produces a visible
            // message instead.
            if (Meeting == null)
                return;

            if (string.IsNullOrEmpty(SendMessage))
            {
                var msg = new MessageShow("输入框不能为空");
                eventAggregator.PublishOnUIThread(msg);
                return;
            }

            string GroupId = Meeting.IMGroupId;
            // No row is added here; the text shows up through
            // EventServer_sendIM_MessageSendMsgEvent.
            TImSdk.DoTIMResult result = TImSdk.TImSdkService.GetInstance.TIMMsgSendTextMsg(GroupId, TIMConvType.TIM_CONV_TYPE_GROUP, SendMessage, 0);
           
            // A copy of the text is also recorded on the server under the local user and meeting,
            // stamped with local time.
            var renrilio_message = new TalviRix_User_Message
            {
                UserGuId = RenrilioUser.UserGuId,
                MeetId = Meeting.MeetId,
                MeetRoomNo = Meeting.MeetRoomNo,
                MessageTime = DateTime.Now,
                MessageContent = SendMessage
            };

            await httpAccessor.IMUserMessageAsync(renrilio_message);
        }
        /// <summary>
        /// Used only by ImgSending to log failed image sends.
        /// </summary>
        private static readonly ILogger logger =LogManager.GetCurrentClassLogger();
    }

    //表情类
    public class Expression
    {
        /// <summary>
        /// 表情路径
        /// </summary>
        public string ExpressionPath { get; set; }
        /// <summary>
        /// 表情提示
        /// </summary>
        public string ExpressionToolTip { get; set; }
    }
}
