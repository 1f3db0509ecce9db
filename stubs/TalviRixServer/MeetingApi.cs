// Stand-in for the TalviRix backend: meetings and their members
// (api/TalviRix/TalviRixMeeting/...): create, lists by the caller's token, details, start/end,
// join, member lists in speaking order, rename, move to top, host hand-over, assigned members
// and roles, chat log.
using System.ComponentModel.DataAnnotations;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;
using MeldaVex.DapperFramework.Users;

namespace TalviRixServer
{
    public static class MeetingApi
    {
        private const string Base = "api/TalviRix/TalviRixMeeting/";

        public static void Map(WebApplication app, Store store)
        {
            Func<Call, bool, Root> create = (c, withData) =>
            {
                if (c.User == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                // Only an administrator whose authorization holds may create meetings.
                if (!Store.IsAdministrator(c.User))
                    return Api.Fail(ErrorCode.CreateMeetingFailed);
                if (!Store.Authorized(c.User, DateTime.Now))
                    return Api.Fail(ErrorCode.MeetingAdminAccountAuthorizedOver);
                var rq = c.Get<TalviRix_CreateMeeting>();
                var errors = new List<ValidationResult>();
                if (!Validator.TryValidateObject(rq, new ValidationContext(rq), errors, true))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, errors[0].ErrorMessage);
                if (!int.TryParse(rq.MeetPwd, out _))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "会议密码应为数字类型");
                if (rq.EndTime < rq.StartTime)
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "结束时间不能早于开始时间");
                var no = store.NewRoomNo();
                var meet = new TalviRix_Meeting
                {
                    Id = store.NextId(),
                    MeetId = Guid.NewGuid().ToString(),
                    UserGuid = c.User.UserGuId,
                    MeetRoomNo = no,
                    MeetTitle = rq.MeetTitle,
                    StartTime = rq.StartTime,
                    EndTime = rq.EndTime,
                    MeetStatus = rq.MeetStatus,
                    MeetOrigin = rq.MeetOrigin,
                    Title = rq.Title,
                    MeetPwd = rq.MeetPwd,
                    IMGroupId = "@TGS#" + no,
                };
                store.Meetings.Add(meet);
                store.ImMembers.Add((meet.IMGroupId, c.User.UserGuId));
                return withData ? Api.Ok(store.Show(meet)) : Api.Ok();
            };
            Api.Post(app, store, Base + "CreateMeeting", c => create(c, false));
            Api.Post(app, store, Base + "NewMeeting", c => create(c, true));

            // My meetings: those the caller owns or belongs to; ended ones are history.
            Func<Call, bool, Root> mine = (c, ended) =>
            {
                if (c.User == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var list = store.Meetings
                    .Where(m => (m.MeetStatus == CustomStatus.MeetHasEnded) == ended)
                    .Where(m => m.UserGuid == c.User.UserGuId || store.Member(m.MeetId, c.User.UserGuId) != null)
                    .OrderBy(m => m.StartTime).Select(store.Show).ToList();
                return Api.Ok(list);
            };
            Api.Get(app, store, Base + "metting", c => mine(c, false));
            Api.Get(app, store, Base + "MeetingHistory", c => mine(c, true));

            Api.Get(app, store, Base + "MeetingsDetails/{meetId?}", c =>
            {
                var meet = store.Meeting(c.Route("meetId"));
                return meet == null ? Api.Fail(ErrorCode.Relevance_MEETING_Details) : Api.Ok(store.Show(meet));
            });

            Api.Post(app, store, Base + "UpdateMeeting", c =>
            {
                var rq = c.Get<MeetingIMGroup>();
                var meet = store.Meeting(rq.MeetId);
                if (meet == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                if (c.User == null || meet.UserGuid != c.User.UserGuId)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_END);
                meet.MeetStatus = rq.customMeeting == CustomMeeting.StartMeeting ? CustomStatus.MeetOnGoing : CustomStatus.MeetHasEnded;
                return Api.Ok(1);
            });

            // Join: the caller's member record, made on the first call (member id = user id).
            Api.Post(app, store, Base + "MeetingMembersInfo/{meetId?}", c =>
            {
                if (c.User == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var meet = store.Meeting(c.Route("meetId"));
                if (meet == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                var member = store.Member(meet.MeetId, c.User.UserGuId);
                if (member != null)
                {
                    // Entering again puts a member who quit the IM group back in it.
                    store.ImMembers.Add((meet.IMGroupId, member.MeetMembersId));
                    return Api.Ok(member);
                }
                if (meet.MeetStatus == CustomStatus.MeetHasEnded)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                if (!Store.Authorized(store.UserByGuid(meet.UserGuid), DateTime.Now))
                    return Api.Fail(ErrorCode.MeetingAdminAccountAuthorizedOver);
                // The owner hosts unless the host role was handed to someone already.
                var host = meet.UserGuid == c.User.UserGuId
                    && !store.Members.Any(m => m.MeetId == meet.MeetId && m.meetRole == (int)CustomMembers.Compere);
                return Api.Ok(store.AddMember(meet, c.User, host ? (int)CustomMembers.Compere : (int)CustomMembers.Guests1));
            });

            Api.Get(app, store, Base + "MeetSelectSecretary/{meetId?}", c => Api.Ok(store.Ordered(c.Route("meetId"))));
            Api.Get(app, store, Base + "SelectMeetingUsers/{meetId?}", c => Api.Ok(store.Ordered(c.Route("meetId"))));

            Api.Get(app, store, Base + "MeetingMembersGuests/{meetId}/{role}", c =>
            {
                if (!Enum.TryParse<CustomMembers>(c.Route("role"), true, out var role))
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                return Api.Ok(store.Ordered(c.Route("meetId")).Where(m => m.meetRole == (int)role && m.OnlineStatus).ToArray());
            });

            Api.Post(app, store, Base + "UpdateUserMeetingNickName", c =>
            {
                var rq = c.Get<TalviRix_NickName>();
                var member = store.Member(rq.MeetId, rq.GuestGuid);
                if (member == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_MEMBER_NOT_EXIST);
                if (string.IsNullOrWhiteSpace(rq.MeetingNickName))
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                member.meetName = rq.MeetingNickName;
                return Api.Ok();
            });

            // Move to top: relinks the order chain as the client does (old head after the moved
            // one, the moved one's follower after its predecessor).
            Api.Post(app, store, Base + "GuestsIstop", c =>
            {
                var rq = c.Get<Renrilio_IsTop>();
                var old = store.Member(rq.MeetId, rq.MembersUserId_Old);
                var moved = store.Member(rq.MeetId, rq.MembersUserId_New);
                var before = store.Member(rq.MeetId, rq.MembersUserId_NewBefore);
                var next = store.Member(rq.MeetId, rq.MembersUserId_NewNext);
                if (old == null || moved == null || (rq.MembersUserId_NewBefore != null && before == null) || (rq.MembersUserId_NewNext != null && next == null))
                    return Api.Fail(ErrorCode.VIDEO_MEETING_MEMBER_NOT_EXIST);
                if (old == moved)
                    return Api.Ok();
                old.meetOrder = moved.MeetMembersId;
                moved.meetOrder = "";
                if (before != null && next != null)
                    next.meetOrder = before.MeetMembersId;
                return Api.Ok();
            });

            // Host hand-over: only the current host may hand the role on; it becomes a guest.
            Api.Post(app, store, Base + "AssignMeetingToastMaster", c =>
            {
                var rq = c.Get<TalviRixUserToastMaster>();
                var from = store.Member(rq.MeetId, rq.UserGuid);
                var to = store.Member(rq.MeetId, rq.UserGuidAssign);
                if (c.User == null || c.User.UserGuId != rq.UserGuid || from == null || from.meetRole != (int)CustomMembers.Compere)
                    return Api.Fail(ErrorCode.MeetingToastMasterFailed);
                if (to == null)
                    return Api.Fail(ErrorCode.MeetingSettingToastMasterFailed);
                to.meetRole = (int)CustomMembers.Compere;
                store.Demote(rq.MeetId, to.meetRole, to.MeetMembersId);
                return Api.Ok();
            });

            Api.Post(app, store, Base + "IMUserMessage", c =>
            {
                var rq = c.Get<TalviRix_User_Message>();
                if (store.Meeting(rq.MeetId) == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                rq.MessageId = store.NextId();
                store.Messages.Add(rq);
                return Api.Ok(rq.MessageId);
            });

            // Meeting settings (the owner's dialog): add a registered user with a role.
            Api.Post(app, store, Base + "SelectUserRegister", c =>
            {
                var rq = c.Get<SelectUserPhoneInfo>();
                var meet = store.Meeting(rq.MeetId);
                if (meet == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                if (c.User == null || meet.UserGuid != c.User.UserGuId)
                    return Api.Fail(ErrorCode.MeetingMembersFailed);
                var user = store.UserByPhone(rq.UserName);
                if (!store.IsRegistered(user))
                    return Api.Fail(ErrorCode.USER_NOT_PHONE);
                if (!Enum.IsDefined(typeof(CustomMembers), rq.meetRole))
                    return Api.Fail(ErrorCode.PARAMS_ERROR);
                var member = store.Member(meet.MeetId, user.UserGuId) ?? store.AddMember(meet, user, rq.meetRole);
                member.meetRole = rq.meetRole;
                store.Demote(meet.MeetId, rq.meetRole, user.UserGuId);
                store.Assigned.Add((meet.MeetId, user.UserGuId));
                store.Log.LogInformation("{Phone} invited to {Title} at {Start} as role {Role}", rq.UserName, rq.MeetTitle, rq.StartTime, rq.meetRole);
                // The account as others may see it: no token.
                return Api.Ok(new TalviRix_User { UserGuId = user.UserGuId, IdentId = user.IdentId, UserPhone = user.UserPhone, UserName = user.UserName, NickName = user.NickName, Avatar = user.Avatar, UserType = user.UserType, PowerGroup = user.PowerGroup, AuthorizationId = store.Refresh(user).AuthorizationId });
            });

            Api.Post(app, store, Base + "MeetingManageAuthorization", c =>
            {
                var meetId = c.Get<SelectUserPhoneInfo>().MeetId;
                return Api.Ok(store.Ordered(meetId).Where(m => store.Assigned.Contains((meetId, m.MeetMembersId))).ToList());
            });

            Api.Post(app, store, Base + "DeleteUserAssistant", c =>
            {
                var member = Find(store, c.Get<TalviRix_MeetingMembersInfo>());
                if (member == null)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_MEMBERSINFO_DELETE);
                // The one after it takes its place in the chain.
                foreach (var m in store.Members.Where(m => m.MeetId == member.MeetId && m.meetOrder == member.MeetMembersId))
                    m.meetOrder = member.meetOrder;
                store.Members.Remove(member);
                store.ImMembers.Remove((store.Meeting(member.MeetId)?.IMGroupId, member.MeetMembersId));
                store.Assigned.Remove((member.MeetId, member.MeetMembersId));
                return Api.Ok();
            });

            Api.Post(app, store, Base + "UpdateUserAssistantPermissions", c =>
            {
                var rq = c.Get<TalviRix_MeetingMembersInfo>();
                var member = Find(store, rq);
                if (member == null)
                    return Api.Fail(ErrorCode.MeetingSettingAssistantPermissionsStreamFailed);
                member.IsCombinationStreamEnabled = rq.IsCombinationStreamEnabled;
                return Api.Ok();
            });
        }

        private static TalviRix_MeetingMembersInfo Find(Store store, TalviRix_MeetingMembersInfo rq) =>
            store.Members.FirstOrDefault(m => rq.meetNumberId != 0 && m.meetNumberId == rq.meetNumberId)
            ?? store.Member(rq.MeetId, rq.MeetMembersId);
    }
}
