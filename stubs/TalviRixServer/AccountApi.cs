// Stand-in for the TalviRix backend: accounts (api/TalviRix/TalviRixLogin/...): SMS codes,
// registration, password and SMS login, find-password, casual join, SDK initialize, version.
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;
using MeldaVex.DapperFramework.Users;
using MeldaVex.DapperFramework.VersionInfo;

namespace TalviRixServer
{
    public static class AccountApi
    {
        private const string Base = "api/TalviRix/TalviRixLogin/";

        public static void Map(WebApplication app, Store store)
        {
            var sig = new UserSig(app.Configuration);

            Api.Post(app, store, Base + "send", c =>
            {
                var rq = c.Get<SmsSendInputDto>();
                if (string.IsNullOrWhiteSpace(rq.userPhone))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "手机号不能为空");
                store.IssueCode(rq.userPhone);
                return Api.Ok();
            });

            Api.Post(app, store, Base + "register", c =>
            {
                var rq = c.Get<UserRegisterDto>();
                if (string.IsNullOrWhiteSpace(rq.userPhone))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "手机号有误");
                if (string.IsNullOrEmpty(rq.pwd))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "密码不能为空");
                var user = store.UserByPhone(rq.userPhone);
                if (store.IsRegistered(user))
                    return Api.Fail(ErrorCode.PHONE_EXIST);
                var bad = store.CheckCode(rq.userPhone, rq.smsCode);
                if (bad != null)
                    return Api.Fail(bad);
                // A phone that joined casually before keeps its identity when it registers.
                user ??= store.NewUser(rq.userPhone, (TalviRixUserType)rq.userType);
                user.UserType = (TalviRixUserType)rq.userType;
                store.Passwords[user.UserGuId] = rq.pwd;
                return Api.Ok();
            });

            Api.Post(app, store, Base + "login", c =>
            {
                var rq = LoginCrypto.Open(c.Body);
                var user = store.UserByPhone((string)rq.GetValue("userPhone", StringComparison.OrdinalIgnoreCase));
                if (!store.IsRegistered(user))
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var pwd = (string)rq.GetValue("pwd", StringComparison.OrdinalIgnoreCase);
                if (!string.Equals(store.Passwords[user.UserGuId], pwd, StringComparison.OrdinalIgnoreCase))
                    return Api.Fail(ErrorCode.PASSWORD_ERROR);
                return Api.Ok(store.SignIn(user));
            });

            Api.Post(app, store, Base + "smslogin", c =>
            {
                var rq = LoginCrypto.Open(c.Body);
                var phone = (string)rq.GetValue("userPhone", StringComparison.OrdinalIgnoreCase);
                var user = store.UserByPhone(phone);
                if (!store.IsRegistered(user))
                    return Api.Fail(ErrorCode.USER_NOT_PHONE);
                var bad = store.CheckCode(phone, (string)rq.GetValue("smsCode", StringComparison.OrdinalIgnoreCase));
                return bad != null ? Api.Fail(bad) : Api.Ok(store.SignIn(user));
            });

            Api.Post(app, store, Base + "userpwd", c =>
            {
                var rq = c.Get<TalviRixUserPwd>();
                var user = store.UserByPhone(rq.userPhone);
                if (!store.IsRegistered(user))
                    return Api.Fail(ErrorCode.USER_NOT_PHONE);
                if (string.IsNullOrEmpty(rq.pwd))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "密码不能为空");
                var bad = store.CheckCode(rq.userPhone, rq.smsCode);
                if (bad != null)
                    return Api.Fail(bad);
                store.Passwords[user.UserGuId] = rq.pwd;
                return Api.Ok();
            });

            Api.Post(app, store, Base + "Initialize", c =>
            {
                var guid = Store.FirstText(c.Get<TalviRixInitialize>().UserGuid, c.User?.UserGuId);
                if (store.UserByGuid(guid) == null)
                    return Api.Fail(ErrorCode.USER_NOT_EXIST);
                var sign = sig.Make(guid);
                return Api.Ok(new SDKInitialize { SdkAppId = sig.SdkAppId, TRTCUserSign = sign, IMUserSign = sign });
            });

            Api.Post(app, store, Base + "VersionUpdate", c =>
            {
                // The current release comes from the settings (Version:Version, Version:Url, ...); none means no update.
                var v = app.Configuration.GetSection("Version");
                if (string.IsNullOrEmpty(v["Version"]))
                    return Api.Ok<Versions>(null);
                return Api.Ok(new Versions(v["Url"], v["Content"], v["Version"], c.Get<Versions>().Platform,
                    int.TryParse(v["ForceUpdate"], out var f) ? f : 0, 1));
            });

            Api.Post(app, store, Base + "casuallogin", c =>
            {
                var rq = c.Get<TalviRix_Casualuser>();
                if (string.IsNullOrWhiteSpace(rq.CasualUserName))
                    return Api.Fail(ErrorCode.PARAMS_ERROR, "手机号不能为空");
                var meet = store.Meetings.FirstOrDefault(m => m.MeetRoomNo == rq.CasualMeetRoomNo);
                if (meet == null || !int.TryParse(meet.MeetPwd, out var pwd) || pwd != rq.CasualMeetPwd)
                    return Api.Fail(ErrorCode.MeetingFailed);
                if (meet.MeetStatus == CustomStatus.MeetHasEnded)
                    return Api.Fail(ErrorCode.VIDEO_MEETING_NULL);
                if (!Store.Authorized(store.UserByGuid(meet.UserGuid), DateTime.Now))
                    return Api.Fail(ErrorCode.MeetingAdminAccountAuthorizedOver);
                // No code is needed for the signed-in account's own phone (joining from the lobby) or
                // for a phone that joined here before with a right code (the join page stores it and
                // sends none); any other phone needs the code sent to it.
                if (c.User?.UserPhone != rq.CasualUserName && !store.CasualPhones.Contains(rq.CasualUserName))
                {
                    var bad = store.CheckCode(rq.CasualUserName, rq.CasualSmsCode);
                    if (bad != null)
                        return Api.Fail(bad);
                    store.CasualPhones.Add(rq.CasualUserName);
                }
                var user = store.UserByPhone(rq.CasualUserName) ?? store.NewUser(rq.CasualUserName, TalviRixUserType.Catheter);
                store.SignIn(user);
                store.ImMembers.Add((meet.IMGroupId, user.UserGuId));
                if (!string.IsNullOrEmpty(rq.CasualNickName))
                    store.JoinNames[(meet.MeetId, user.UserGuId)] = rq.CasualNickName;
                return Api.Ok(new TalviRix_Casualuser_Subclass
                {
                    CasualUserGuId = user.UserGuId,
                    CasualMeetId = meet.MeetId,
                    Token = user.Token,
                    CasualUserName = user.UserPhone,
                    CasualNickName = Store.FirstText(rq.CasualNickName, user.NickName, user.UserPhone),
                    CasualJoinAvatar = user.Avatar,
                    CasualMeetRoomNo = meet.MeetRoomNo,
                    CasualMeetPwd = rq.CasualMeetPwd,
                    CasualAtuoMic = rq.CasualAtuoMic != 0,
                    CasualAtuoCamera = rq.CasualAtuoCamera != 0,
                    CasualSmsType = rq.CasualSmsType,
                    CasualLocalIs = rq.CasualLocalIs != 0,
                });
            });
        }
    }
}
