/*
 * Relays JSON message-array strings from the code that calls the Send methods to any subscribers.
 * Every event is static, so each method raises the same handlers whichever EventServer instance
 * calls it. Each method passes its string on unchanged to its matching event. When nothing is
 * subscribed, the call does nothing. The Director_ group mirrors the first three events but keeps
 * separate subscriber lists, and KickedOffline raises a notice that carries no payload.
 */
using TalviRix.Framework.Models;

namespace TalviRix.Framework.Interface
{
    /// <summary>
    /// These delegate types share one string signature, so a single handler method can subscribe to
    /// any of them. The separate types keep each event distinct.
    /// </summary>
    public delegate void DelSendMsg(string json_msg_array);
    public delegate void IMSeqSendMsg(string json_msg_array);
    public delegate void IM_MessageSendMsg(string json_msg_array);
    public delegate void IM_MessageGroupSystemMsg(string json_msg_array);
    public delegate void Director_DelSendMsg(string json_msg_array);
    public delegate void Director_IMSeqSendMsg(string json_msg_array);
    public delegate void Director_IM_MessageSendMsg(string json_msg_array);
    public delegate void IM_KickedOffline();

    public class EventServer
    {
        /// <summary>
        /// 发信事件
        /// </summary>
        public static event DelSendMsg sendMsgEvent;
        /// <summary>
        /// The null test skips the call when no handler is attached, since raising an event with no
        /// subscribers would throw.
        /// </summary>
        public void SendMsg(string json_msg_array)
        {
            if (sendMsgEvent != null) sendMsgEvent(json_msg_array);
        }
        public static event IMSeqSendMsg sendIMSeqMsgEvent;
        public void SendIMSeqMsg(string json_msg_array)
        {
            if (sendIMSeqMsgEvent != null) sendIMSeqMsgEvent(json_msg_array);
        }
        public static event IM_MessageSendMsg sendIM_MessageSendMsgEvent;
        public void SendIM_MessageSendMsg(string json_msg_array)
        {
            if (sendIM_MessageSendMsgEvent != null) sendIM_MessageSendMsgEvent(json_msg_array);
        }
        public static event IM_MessageGroupSystemMsg sendIM_MessageGroupSystemMsgEvent;
        public void SendIM_MessageGroupSystemMsg(string json_msg_array)
        {
            if (sendIM_MessageGroupSystemMsgEvent != null) sendIM_MessageGroupSystemMsgEvent(json_msg_array);
        }


        /// <summary>
        /// Handlers attached to sendMsgEvent are not called for Director_SendMsg, and the reverse
        /// holds as well.
        /// </summary>
        public static event Director_DelSendMsg Director_sendMsgEvent;
        public void Director_SendMsg(string json_msg_array)
        {
            if (Director_sendMsgEvent != null) Director_sendMsgEvent(json_msg_array);
        }
        public static event Director_IMSeqSendMsg Director_sendIMSeqMsgEvent;
        public void Director_SendIMSeqMsg(string json_msg_array)
        {
            if (Director_sendIMSeqMsgEvent != null) Director_sendIMSeqMsgEvent(json_msg_array);
        }
        public static event Director_IM_MessageSendMsg Director_sendIM_MessageSendMsgEvent;
        public void Director_SendIM_MessageSendMsg(string json_msg_array)
        {
            if (Director_sendIM_MessageSendMsgEvent != null) Director_sendIM_MessageSendMsgEvent(json_msg_array);
        }

        /// <summary>
        /// 被踢下线
        /// </summary>
        public static event IM_KickedOffline kickedOfflineEvent;
        public void KickedOffline()
        {
            // The null-conditional invoke does the same job as the explicit checks above and does
            // nothing when nothing is subscribed.
            kickedOfflineEvent?.Invoke();
        }
    }
}
