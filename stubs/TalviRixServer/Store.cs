// Stand-in for the TalviRix backend: its in-memory state and the rules shared by several
// endpoints (accounts and their authorization, SMS codes, sessions, meetings, members and the
// speaking-order chain, the meetings' IM groups). Callers hold Gate while they use it.
using System.Security.Cryptography;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Helper;
using MeldaVex.DapperFramework.Models.Template;
using MeldaVex.DapperFramework.Users;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalviRixServer
{
    public class Store
    {
        public readonly object Gate = new object();
        public readonly IConfiguration Config;
        public readonly ILogger Log;

        public readonly List<TalviRix_User> Users = new();
        /// <summary>Password sign per UserGuId, as the client sent it (casual users have none).</summary>
        public readonly Dictionary<string, string> Passwords = new();
        public readonly Dictionary<string, string> Sessions = new();
        public readonly Dictionary<string, (string Code, DateTime Expires)> SmsCodes = new();
        /// <summary>Phones that joined a meeting casually with a right SMS code.</summary>
        public readonly HashSet<string> CasualPhones = new();
        public readonly List<TalviRix_Meeting> Meetings = new();
        public readonly List<TalviRix_MeetingMembersInfo> Members = new();
        /// <summary>Members added with a role through the meeting settings (SelectUserRegister).</summary>
        public readonly HashSet<(string MeetId, string UserGuId)> Assigned = new();
        /// <summary>The name a casual join asked for, used when the member record is made.</summary>
        public readonly Dictionary<(string MeetId, string UserGuId), string> JoinNames = new();
        public readonly Dictionary<ObjectId, TemplateElementBase> Templates = new();
        public readonly List<TalviRix_User_Message> Messages = new();
        public readonly List<TalviRix_EvenMichaelInfo> LinkMics = new();
        public readonly Dictionary<(string GroupId, string Account), string> NameCards = new();
        public readonly Dictionary<(string GroupId, string Account), DateTime> Mutes = new();
        /// <summary>Each meeting's IM group (its IMGroupId) holds whom the server lets into the meeting, until they quit it.</summary>
        public readonly HashSet<(string GroupId, string User)> ImMembers = new();
        /// <summary>The messages sent to each IM group; a message's seq is its place in the list, from 1.</summary>
        public readonly Dictionary<string, List<JObject>> ImMessages = new();
        public readonly HashSet<(string GroupId, int Seq)> Recalled = new();
        /// <summary>The IM SDK stand-in's logins (ImApi).</summary>
        public readonly List<ImSession> ImSessions = new();
        public TalviRix_StreamAddress StreamAddress;
        public TalviRix_CountDown CountDown = new() { Id = 1, CountDownTime = 15, CountDown = false };
        /// <summary>Whether a user has a WebSocket open in the meeting (set by Relay).</summary>
        public Func<string, string, bool> IsOnline = (userGuid, meetId) => false;
        private int nextId;

        public Store(IConfiguration config, ILogger log)
        {
            Config = config;
            Log = log;
            StreamAddress = new TalviRix_StreamAddress { StreamAddressID = 1, StreamAddress = config["StreamAddress"] ?? "rtmp://127.0.0.1/live/" };
        }

        public int NextId() => ++nextId;

        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        // ---- accounts ----

        public TalviRix_User UserByPhone(string phone) => string.IsNullOrEmpty(phone) ? null : Users.FirstOrDefault(u => u.UserPhone == phone);

        public TalviRix_User UserByGuid(string guid) => Users.FirstOrDefault(u => u.UserGuId == guid);

        public bool IsRegistered(TalviRix_User u) => u != null && Passwords.ContainsKey(u.UserGuId);

        public TalviRix_User UserByToken(string token) =>
            token != null && Sessions.TryGetValue(token, out var guid) ? Refresh(UserByGuid(guid)) : null;

        /// <summary>
        /// Authorization is computed from what the account holds: authorized only inside a granted
        /// window. New accounts hold none, so they are not authorized.
        /// </summary>
        public static bool Authorized(TalviRix_User u, DateTime now) =>
            u?.AuthorizationTime != null && u.CancelAuthorizationTime != null && u.AuthorizationTime <= now && now < u.CancelAuthorizationTime;

        public TalviRix_User Refresh(TalviRix_User u)
        {
            if (u != null)
                u.AuthorizationId = Authorized(u, DateTime.Now) ? TalviRixUserAuthorizationStatus.YesAuthorizationStatus : TalviRixUserAuthorizationStatus.NoAuthorizationStatus;
            return u;
        }

        public static bool IsAdministrator(TalviRix_User u) => u != null && u.PowerGroup != TalviRixManageUserType.GeneralUser;

        public TalviRix_User NewUser(string phone, TalviRixUserType type)
        {
            var u = new TalviRix_User
            {
                UserGuId = Guid.NewGuid().ToString(),
                IdentId = NextId(),
                UserPhone = phone,
                UserName = phone,
                NickName = phone,
                UserType = type,
                PowerGroup = TalviRixManageUserType.GeneralUser,
            };
            Users.Add(u);
            return Refresh(u);
        }

        /// <summary>Opens a session for the user and returns the user carrying its token.</summary>
        public TalviRix_User SignIn(TalviRix_User u)
        {
            u.Token = NewToken();
            Sessions[u.Token] = u.UserGuId;
            return Refresh(u);
        }

        // ---- SMS codes ----

        public string IssueCode(string phone)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            SmsCodes[phone] = (code, DateTime.Now.AddMinutes(5));
            Log.LogInformation("SMS code for {Phone}: {Code}", phone, code);
            return code;
        }

        /// <summary>Checks and consumes the last code sent to the phone; null when it is right.</summary>
        public string CheckCode(string phone, string code)
        {
            if (phone == null || !SmsCodes.TryGetValue(phone, out var sent) || sent.Code != code)
                return ErrorCode.SMS_CODE_ERROR;
            if (DateTime.Now >= sent.Expires)
                return ErrorCode.SMS_CODE_EXPIRED;
            SmsCodes.Remove(phone);
            return null;
        }

        // ---- meetings and members ----

        public TalviRix_Meeting Meeting(string meetId) => string.IsNullOrEmpty(meetId) ? null : Meetings.FirstOrDefault(m => m.MeetId == meetId);

        /// <summary>The meeting as sent: its AuthorizationId follows the owner's authorization now.</summary>
        public TalviRix_Meeting Show(TalviRix_Meeting m)
        {
            if (m != null)
                m.AuthorizationId = Authorized(UserByGuid(m.UserGuid), DateTime.Now) ? TalviRixUserAuthorizationStatus.YesAuthorizationStatus : TalviRixUserAuthorizationStatus.NoAuthorizationStatus;
            return m;
        }

        public int NewRoomNo()
        {
            int no;
            do no = RandomNumberGenerator.GetInt32(100000, 1000000000);
            while (Meetings.Any(m => m.MeetRoomNo == no));
            return no;
        }

        public TalviRix_MeetingMembersInfo Member(string meetId, string userGuid) =>
            Members.FirstOrDefault(m => m.MeetId == meetId && m.MeetMembersId == userGuid);

        /// <summary>
        /// The meeting's members in speaking order, read as the client reads meetOrder: the head has
        /// "", each next one names the one before it; members the chain misses follow, then those
        /// without an order. Online status comes from the open WebSocket connections.
        /// </summary>
        public List<TalviRix_MeetingMembersInfo> Ordered(string meetId)
        {
            var all = Members.Where(m => m.MeetId == meetId).ToList();
            all.ForEach(m => m.OnlineStatus = IsOnline(m.MeetMembersId, meetId));
            var rest = all.Where(m => m.meetOrder != null).ToList();
            var result = new List<TalviRix_MeetingMembersInfo>();
            var next = rest.FirstOrDefault(m => m.meetOrder == "");
            while (next != null)
            {
                rest.Remove(next);
                result.Add(next);
                var prev = next;
                next = rest.FirstOrDefault(m => m.meetOrder == prev.MeetMembersId);
            }
            result.AddRange(rest);
            result.AddRange(all.Where(m => m.meetOrder == null));
            return result;
        }

        /// <summary>Adds a member at the end of the speaking order.</summary>
        public TalviRix_MeetingMembersInfo AddMember(TalviRix_Meeting meet, TalviRix_User u, int role)
        {
            var chain = Ordered(meet.MeetId);
            var tail = chain.TakeWhile((m, i) => i == 0 ? m.meetOrder == "" : m.meetOrder == chain[i - 1].MeetMembersId).LastOrDefault();
            JoinNames.TryGetValue((meet.MeetId, u.UserGuId), out var name);
            var m = new TalviRix_MeetingMembersInfo
            {
                meetNumberId = NextId(),
                MeetMembersId = u.UserGuId,
                MeetId = meet.MeetId,
                meetRole = role,
                meetName = FirstText(name, u.NickName, u.UserName, u.UserPhone),
                joinAvatar = u.Avatar,
                JoinTime = DateTime.Now,
                meetOrder = tail == null ? "" : tail.MeetMembersId,
            };
            Members.Add(m);
            ImMembers.Add((meet.IMGroupId, u.UserGuId));
            return m;
        }

        /// <summary>Director and host are held by one member at a time: the others drop to guest.</summary>
        public void Demote(string meetId, int role, string except)
        {
            if (role != (int)CustomMembers.Director && role != (int)CustomMembers.Compere) return;
            foreach (var m in Members.Where(m => m.MeetId == meetId && m.meetRole == role && m.MeetMembersId != except))
                m.meetRole = (int)CustomMembers.Guests1;
        }

        // ---- IM ----

        public IEnumerable<string> ImGroupMembers(string groupId) => ImMembers.Where(m => m.GroupId == groupId).Select(m => m.User);

        /// <summary>Queues an event for the logged-in IM sessions of these users and wakes their polls.</summary>
        public void ImPush(IEnumerable<string> users, string kind, JToken data)
        {
            var to = users.ToHashSet();
            foreach (var s in ImSessions.Where(s => !s.Closed && to.Contains(s.User)))
                s.Add(kind + " " + data.ToString(Formatting.None));
        }

        /// <summary>The sender's name in an IM group: its name card there, else its nickname.</summary>
        public string ImNick(string groupId, string user) =>
            NameCards.TryGetValue((groupId, user), out var card) && !string.IsNullOrEmpty(card) ? card : FirstText(UserByGuid(user)?.NickName, user);

        public static string FirstText(params string[] values) => values.FirstOrDefault(v => !string.IsNullOrEmpty(v));
    }
}
