/*
 * Wraps a meeting member record for the chat box, copying its id, avatar, nickname and role into
 * read-only properties when it is built.
 */
using MeldaVex.DapperFramework.Entity;

namespace TalviRix.Client.Models
{
    public class ChatBoxImMeetingMember : Caliburn.Micro.PropertyChangedBase
    {
        /// <summary>
        /// 针对于ChatBox的ImMeetingMember的包装
        /// </summary>
        /// <param name="member"></param>
        public ChatBoxImMeetingMember(TalviRix_MeetingMembersInfo member)
        {
            // The member must not be null because its fields are read at once. They are copied
            // only here, so later edits to the record don't show, and the getter-only properties
            // never raise change notifications.
            Member = member;
            UserId = member.MeetMembersId;
            Avatar = member.joinAvatar;
            NickName = member.meetName;
            MeetRole=member.meetRole;
        }

        public TalviRix_MeetingMembersInfo Member { get; }
        public string UserId { get; }
        public string Avatar { get; }
        public string NickName { get; }
        public int MeetRole { get; }
    }
}
