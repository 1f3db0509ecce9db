/*
 * Helpers over MeldaVex entities: turn a non-success response into an exception, and read or write
 * role and live-type ints as client enums, with role checks built on them.
 */
using TalviRix.Client.Extensions;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;

namespace TalviRix.Client.Extensions
{
    public static class MeldaVexExtension
    {
        public static void EnsureSuccessStatusCode(this Root root)
        {
            // Any status other than SUCCESS throws, carrying the server's code and message.
            if(root.StatusCode != ErrorCode.SUCCESS)
            {
                throw new TalviRix.Framework.Exceptions.HttpResposeStatusException(root.StatusCode, root.StatusMessage);
            }
        }

        public static CustomMembers GetMemberRole(this TalviRix_MeetingMembersInfo model)
        {
            // A plain cast, so an int with no matching enum member passes through as an unnamed
            // value rather than failing.
            return (CustomMembers)model.meetRole;
        }

        public static CustomLiveType GetMeetingLive(this TalviRix_Meeting model)
        {
            return (CustomLiveType)model.LiveType;
        }

        public static void SetMemberRole(this TalviRix_MeetingMembersInfo model, CustomMembers memberRole)
        {
            model.meetRole = (int)memberRole;
        }

        public static bool CanOpenCamera(this TalviRix_MeetingMembersInfo model)
        {
            CustomMembers role = GetMemberRole(model);
            // Only the 导播 and 主持人 roles may open the camera; 导演 is not included.
            return role == CustomMembers.导播 || role == CustomMembers.主持人;
        }

        public static bool IsDirector(this TalviRix_MeetingMembersInfo model)
        {
            CustomMembers role = GetMemberRole(model);
            return role == CustomMembers.导演;
        }
    }
}
