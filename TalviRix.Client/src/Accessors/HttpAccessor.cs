/*
 * Wraps the meeting service's REST endpoints and its WebSocket channel for the client. Most
 * methods build a fresh request object from the caller's fields and send it with the base class's
 * PostAsync or GetAsync. They then run EnsureSuccessStatusCode on the reply and return either Data
 * or whether StatusCode equals ErrorCode.SUCCESS. Some calls also store session state: Login,
 * SmsLogin and TalviRixSmsSignInAsync set TalviRixUser, JoinMeetingAsync sets Meeting and
 * MeetMember, PullInitialize sets Initialize, and MeetSelectSecretaryAsync sets MeetUserMembers.
 * The WebSocket command helpers read that state, so a user should be signed in and a meeting
 * joined before they are called. Incoming socket text is parsed into WSMessageInfo and raised
 * again as WsMessageReceived.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;

using DynamicData.Binding;

using TalviRix.Client.Extensions;
using TalviRix.Client.Models;
using TalviRix.Elder;
using MeldaVex.DapperFramework.Entity;
using ErrorCode = MeldaVex.DapperFramework.Helper.ErrorCode;
using MeldaVex.DapperFramework.IMEntity;
using MeldaVex.DapperFramework.Models.Template;
using MeldaVex.DapperFramework.Users;
using MeldaVex.DapperFramework.VersionInfo;

using Newtonsoft.Json;

using NLog;

using SunTaiLibrary;

using WebSocket4Net;

namespace TalviRix.Client.Accessors
{
    /// <summary>
    /// http服务
    /// </summary>
    public class HttpAccessor : HttpClientBase
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The REST and WebSocket addresses come from the application settings.
        /// </summary>
        public HttpAccessor() : base(new Uri(Properties.Settings.Default.TalviRixApi_Address), Properties.Settings.Default.TalviRixWs_Address)
        {
        }

        /// <summary>
        /// Raised from WebSocket_MessageReceived only when the incoming text parses to a non-null
        /// WSMessageInfo. The sender argument is the socket's own sender, passed straight through.
        /// </summary>
        public event EventHandler<EventArgs<WSMessageInfo>> WsMessageReceived;

        /// <summary>
        /// Assigned only in PullInitialize, after its reply has gone through
        /// EnsureSuccessStatusCode. It stays null until that call has run.
        /// </summary>
        public SDKInitialize Initialize { get; private set; }

        /// <summary>
        /// 会议成员列表（非计算）
        /// </summary>
        public List<TalviRix_MeetingMembersInfo> MeetUserMembers
        {
            get => _MeetUserMembers;
            // Each assignment replaces the Lazy, so OrderedMeetMembers is rebuilt on its first
            // read after the assignment and cached until the next one. Changing the list in place
            // (Add, Remove, editing a member's meetOrder) does not reset the cache. Only assigning
            // through this setter does, and within this class that happens only in
            // MeetSelectSecretaryAsync.
            protected set
            {
                _MeetUserMembers = value;
                _OrderedMeetMembers = new Lazy<TalviRix_MeetingMembersInfo[]>(() => LoadOrderedMeetMembers(_MeetUserMembers).ToArray());
            }
        }
        /// <summary>
        /// Starts as an empty list so that MeetUserMembers and OrderedMeetMembers agree before any
        /// member list has been loaded.
        /// </summary>
        private List<TalviRix_MeetingMembersInfo> _MeetUserMembers = new List<TalviRix_MeetingMembersInfo>();

        /// <summary>
        /// 已排序的会议成员列表
        /// </summary>
        public TalviRix_MeetingMembersInfo[] OrderedMeetMembers => _OrderedMeetMembers.Value;
        /// <summary>
        /// The starting empty array matches the empty starting list. The setter replaces this Lazy
        /// on every assignment.
        /// </summary>
        private Lazy<TalviRix_MeetingMembersInfo[]> _OrderedMeetMembers = new Lazy<TalviRix_MeetingMembersInfo[]>(() => new TalviRix_MeetingMembersInfo[] { });

        /// <summary>
        /// Rebuilds a linked order: a member's meetOrder holds the MeetMembersId of the member
        /// before it, and an empty meetOrder marks the head. Example: A has meetOrder "", B has A's
        /// id, C has B's id, D has null, and E has an id no member carries. The result is A, B, C,
        /// E, D. Because this is an iterator, nothing runs until the setter's Lazy calls ToArray.
        /// Each step scans the remaining list, so cost grows with the square of the number of
        /// ordered members.
        /// </summary>
        private IEnumerable<TalviRix_MeetingMembersInfo> LoadOrderedMeetMembers(IEnumerable<TalviRix_MeetingMembersInfo> source)
        {
            // Both Where filters enumerate source, and both lists keep source order. That order
            // decides ties: when two members name the same predecessor, the earlier one joins the
            // chain and the later one drops to the trailing loop.
            var ordered = new List<TalviRix_MeetingMembersInfo>(source.Where(dd => dd.meetOrder != null));
            var unordered = new List<TalviRix_MeetingMembersInfo>(source.Where(dd => dd.meetOrder == null));
            // If several members carry an empty meetOrder, only the first is treated as the head.
            // The others stay in ordered and are yielded after the chain.
            var top = ordered.FirstOrDefault(dd => dd.meetOrder == string.Empty);
            if (top != null)
            {
                // Removing each linked member from ordered stops a cycle in meetOrder from looping
                // forever. It also keeps chained members out of the trailing foreach.
                ordered.Remove(top);
                yield return top;
                var prev = top;
                while (true)
                {
                    // String == is an ordinal comparison. A meetOrder that differs from the id in
                    // case or surrounding spaces ends the chain at this point.
                    var next = ordered.FirstOrDefault(dd => dd.meetOrder == prev.MeetMembersId);
                    if (next == null)
                        break;
                    ordered.Remove(next);
                    yield return next;
                    prev = next;
                }
            }
            // This loop yields members never reached from the head, in source order. These are
            // extra empty-meetOrder heads, members whose predecessor is absent, members stranded
            // after a chain break, and members of a cycle. When no head exists, every member with
            // a non-null meetOrder comes out here.
            foreach (var member in ordered)
            {
                yield return member;
            }
            // Members with a null meetOrder always come last, after every member that has any
            // meetOrder value.
            foreach (var member in unordered)
            {
                yield return member;
            }
        }


        #region ws socket


        /// <summary>
        /// 收到Ws信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The base handler runs first and for every message, so whatever it does also happens
            // for text that is not a WSMessageInfo.
            base.WebSocket_MessageReceived(sender, e);

            WSMessageInfo wSMessageInfo = null;
            // Any exception from deserialization is swallowed and wSMessageInfo stays null. A JSON
            // null literal also gives null. In both cases the message is not forwarded, so
            // subscribers never see text that failed to parse.
            try
            {
                wSMessageInfo = JsonConvert.DeserializeObject<WSMessageInfo>(e.Message);

            }
            catch (Exception)
            {

            }
            if (wSMessageInfo != null)
            {
                WsMessageReceived?.Invoke(sender, new EventArgs<WSMessageInfo>(wSMessageInfo));
            }

        }


        /// <summary>
        /// 发送Ws信息
        /// </summary>
        public void WsSend(WSMessageInfo wSMessageInfo)
        {


            // The send runs as a thread-pool task that is never awaited. WsSend returns at once,
            // and the caller gets neither a result nor an exception. Nothing here keeps two quick
            // sends in the order they were called.
            Task.Factory.StartNew(() =>
            {

                // The socket state is checked inside the task, when it actually runs. A message
                // sent while the socket is null or not Open is dropped without any notice.
                if (_webSocket != null && _webSocket.State == WebSocketState.Open)
                {
                    _webSocket.Send(JsonConvert.SerializeObject(wSMessageInfo));
                }

            });

        }


        /// <summary>
        /// Shared builder behind every WsSend* wrapper. It reads Meeting, TalviRixUser and
        /// MeetMember, so MeetId and SendUserGuid are null until a login and JoinMeetingAsync have
        /// set them. Example: WsSendScreen("u1", cmd, false, 5) yields ReceiverUserGuid ["u1"], an
        /// empty OperatingUserGuid, Countdown false and CountdownTime 5. The other wrappers keep
        /// the defaults of true and 15.
        /// </summary>
        private void WsSendCommand(IEnumerable<string> targetUsers, IEnumerable<string> operatingUsers, CustomMessageType customMessageType, CustomCommand command, string address = null, string guest2message = null, string nickname = null, string ReName = null, bool countdown = true, int countdowntime = 15)
        {
            var meetId = Meeting?.MeetId;
            var userGuid = TalviRixUser?.UserGuId;

            var socketInfo = new WebSocketCommand()
            {
                MeetId = meetId,
                MessageType = customMessageType,
            };
            // Only the point-to-point type fills the receiver list. For 下达命令给操作者 targetUsers is
            // not read, and ReceiverUserGuid keeps whatever WebSocketCommand starts with.
            if (customMessageType == CustomMessageType.下达命令)
            {
                //点对点
                socketInfo.ReceiverUserGuid = targetUsers ?? new string[0];
            }
            // Unlike the receiver list, OperatingUserGuid is set for every message type. It
            // becomes an empty array rather than null when no list is given.
            socketInfo.OperatingUserGuid = operatingUsers ?? new string[0];

            socketInfo.SendUserGuid = userGuid;
            socketInfo.MessageType = customMessageType;

            var wsInfo = new WSMessageInfo()
            {
                SocketCommand = socketInfo,
                Command = command,
            };
            #region 角色
            // The sender's role comes from MeetMember, which is the member record stored by
            // JoinMeetingAsync.
            wsInfo.SocketCommand.MembersUser = MeetMember.GetMemberRole();
            #endregion
            #region 连线信息
            // These optional fields are always written. When the caller gave no matching argument,
            // they are set to null rather than left as WSMessageInfo created them.
            wsInfo.Guest2Infos.Address = address;
            #endregion
            #region 嘉宾2信息
            wsInfo.Guest2Infos.Guest2Message = guest2message;
            wsInfo.Guest2Infos.NickName = nickname;
            #endregion
            #region 修改名称字段
            wsInfo.ReNameInfos.Name = ReName;
            #endregion
            #region 默认倒计时
            wsInfo.customCount.Countdown = countdown;
            wsInfo.customCount.CountdownTime = countdowntime;
            #endregion

            // Delivery is fire-and-forget through WsSend. Nothing reports back whether the socket
            // was open or the message went out.
            WsSend(wsInfo);

        }

        #endregion


        /// <summary>
        /// 发送Ws信息,将用户禁言
        /// </summary>
        public void WsSendUserShutUp(string targetUser, CustomCommand command)
        {
            // The target becomes the only receiver of a point-to-point command, and the operating
            // list is left empty.
            WsSendCommand(new[] { targetUser }, null, CustomMessageType.下达命令, command);
        }
        /// <summary>
        /// 服务端直播切换
        /// </summary>
        /// <param name="targetUser">操作的用户</param>
        public void WsSendScreen(string targetUser, CustomCommand command,bool countdown = true,int countdowntime = 15)
        {
            // The only wrapper that forwards countdown and countdowntime. All other wrappers send
            // the defaults true and 15.
            WsSendCommand(new[] { targetUser }, null, CustomMessageType.下达命令, command, countdown:countdown,countdowntime:countdowntime);
        }

        /// <summary>
        /// 会控嘉宾 - 下麦发送的命令
        /// </summary>
        /// <param name="targetUser">下麦的用户</param>
        /// <param name="command">命令类型</param>
        public void WsSendSingle(string targetUser, CustomCommand command)
        {
            // Builds the same message as WsSendUserShutUp. Only the command passed in by the
            // caller differs.
            WsSendCommand(new[] { targetUser }, null, CustomMessageType.下达命令, command);
        }

        /// <summary>
        /// 同意拉取列表
        /// </summary>
        /// <param name="targetUser">目标用户</param>
        /// <param name="command">命令类型</param>
        /// <param name="targetUsersList">操作的用户列表</param>
        public void WsSendPageSingle(string targetUser, CustomCommand command, IEnumerable<string> targetUsersList)
        {
            // targetUser is the single receiver, while targetUsersList travels separately as
            // OperatingUserGuid in the same message.
            WsSendCommand(new[] { targetUser }, targetUsersList, CustomMessageType.下达命令, command);
        }

        /// <summary>
        /// 主持人开启会议
        /// </summary>
        /// <param name="command"></param>
        public void WsSendAll(CustomCommand command)
        {
            // Sends with no receiver list and an empty operating list, using message type
            // 下达命令给操作者.
            WsSendCommand(null, null, CustomMessageType.下达命令给操作者, command);
        }

        /// <summary>
        /// 移除会议
        /// </summary>
        /// <param name="command"></param>
        public void WsSendAllRemove(CustomCommand command,string targetUser)
        {
            // The user goes into the operating list, not the receiver list, because this message
            // type sets no receivers.
            WsSendCommand(null,new[] { targetUser }, CustomMessageType.下达命令给操作者, command);
        }

        /// <summary>
        /// 修改会议名称
        /// </summary>
        /// <param name="command">命令类型</param>
        /// <param name="targetUser">操作人</param>
        /// <param name="ReName">修改后的名称</param>
        public void WsSendAllUpdateReName(CustomCommand command, string targetUser,string ReName)
        {
            // ReName is copied into ReNameInfos.Name. The address, guest and nickname fields stay
            // null.
            WsSendCommand(null, new[] { targetUser }, CustomMessageType.下达命令给操作者, command,ReName: ReName);
        }
        /// <summary>
        /// 会议发送声道置顶信息
        /// </summary>
        public void WsSendAllGuestTop(string targetUser)
        {
            // The command is fixed to 声道置顶, so the caller supplies only the user it applies to.
            WsSendCommand(null, new[] { targetUser }, CustomMessageType.下达命令给操作者, CustomCommand.声道置顶);
        }


        /// <summary>
        /// Only five fields of the input are copied into the new request, so any other field set by
        /// the caller is not sent. A null argument fails with NullReferenceException on the first
        /// copy.
        /// </summary>
        public async Task<Root<TalviRix_User>> SelectUserRegisterAsync(SelectUserPhoneInfo selectUserPhoneInfo)
        {
            var url = "api/TalviRix/TalviRixMeeting/SelectUserRegister";

            var rq = new SelectUserPhoneInfo()
            {
                UserName = selectUserPhoneInfo.UserName,
                MeetId = selectUserPhoneInfo.MeetId,
                meetRole = selectUserPhoneInfo.meetRole,
                MeetTitle = selectUserPhoneInfo.MeetTitle,
                StartTime = selectUserPhoneInfo.StartTime,
            };

            // Unlike most methods here, the whole Root is returned without
            // EnsureSuccessStatusCode, so the caller has to inspect the status itself.
            return await PostAsync<Root<TalviRix_User>>(url, rq);
        }

        /// <summary>
        /// 会议成员相关信息修改记录 - （添加、修改、删除 助理；修改麦序；修改会控嘉宾的等级）
        /// </summary>
        /// <returns></returns>
        public async Task<List<TalviRix_MeetingMembersInfo>> MeetingAuthorizationAsync(SelectUserPhoneInfo selectUserPhoneInfo)
        {
            var url = "api/TalviRix/TalviRixMeeting/MeetingManageAuthorization";

            // Only MeetId is sent, even though the argument type carries more fields.
            var rq = new SelectUserPhoneInfo()
            {
                MeetId = selectUserPhoneInfo.MeetId,
            };

            // The reply is checked, and then the member list in Data is returned; MeetUserMembers
            // is not updated.
            var data = await PostAsync<Root<List<TalviRix_MeetingMembersInfo>>>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }
        /// <summary>
        /// 用户删除助理
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public async Task<Root> DeleteUserAssistantAsync(TalviRix_MeetingMembersInfo memberInfo)
        {
            var url = "api/TalviRix/TalviRixMeeting/DeleteUserAssistant";
            // memberInfo is posted as given rather than copied into a new request, so every field
            // it holds is sent.
            var data = await PostAsync<Root>(url, memberInfo);
            data.EnsureSuccessStatusCode();
            return data;
        }

        /// <summary>
        /// 修改助理的权限或音视频操作
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public async Task<Root> UpdateUserAssistantPermissionsStreamAsync(TalviRix_MeetingMembersInfo memberInfo)
        {
            var url = "api/TalviRix/TalviRixMeeting/UpdateUserAssistantPermissions";
            // Like DeleteUserAssistantAsync, this posts the caller's object as is and returns the
            // checked Root.
            var data = await PostAsync<Root>(url, memberInfo);
            data.EnsureSuccessStatusCode();
            return data;
        }


        /// <summary>
        /// 获取SDK初始化信息
        /// </summary>
        public async Task<SDKInitialize> PullInitialize(TalviRixInitialize talviRixInitialize)
        {
            var url = "api/TalviRix/TalviRixLogin/Initialize";
            // talviRixInitialize is posted without copying.
            var data = await PostAsync<Root<SDKInitialize>>(url, talviRixInitialize);
            data.EnsureSuccessStatusCode();
            // Initialize is written only after EnsureSuccessStatusCode returns, and the same
            // object is both stored and returned.
            Initialize = data.Data;
            return Initialize;
        }

        /// <summary>
        /// 更新检查
        /// </summary>
        public async Task<Versions> VersionUpdate()
        {
            var url = "api/TalviRix/TalviRixLogin/VersionUpdate";

            // Platform is fixed to WindowsWpf64 and no other field is set, so every client running
            // this code asks about the same platform.
            var rq = new Versions() { Platform = PlatformType.WindowsWpf64 };

            var data = await PostAsync<Root<Versions>>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }
        /// <summary>
        /// 临时用户登录
        /// </summary>
        public async Task<TalviRix_Casualuser_Subclass> TalviRixSmsSignInAsync(TalviRix_Casualuser casualUser)
        {
            // CasualLocalIs is always 1, whatever the input holds. The other fields are copied
            // from casualUser.
            var rq = new TalviRix_Casualuser()
            {
                CasualUserName = casualUser.CasualUserName,
                CasualNickName = casualUser.CasualNickName,
                CasualMeetRoomNo = casualUser.CasualMeetRoomNo,
                CasualMeetPwd = casualUser.CasualMeetPwd,
                CasualAtuoMic = casualUser.CasualAtuoMic,
                CasualAtuoCamera = casualUser.CasualAtuoCamera,
                CasualSmsCode = casualUser.CasualSmsCode,
                CasualLocalIs = 1,
                CasualSmsType = casualUser.CasualSmsType
            };

            // Unlike most calls, which pass a relative path, this url is built with Path.Combine
            // from ApiAddress.AbsoluteUri.
            var url = Path.Combine(ApiAddress.AbsoluteUri, "api/TalviRix/TalviRixLogin/casuallogin");

            var data = await PostAsync<Root<TalviRix_Casualuser_Subclass>>(url, rq);

            data.EnsureSuccessStatusCode();

            // A casual user is mapped onto TalviRix_User. CasualUserName fills both UserName and
            // UserPhone. The token is kept so later calls run as this user.
            TalviRixUser = new TalviRix_User()
            {
                UserGuId = data.Data.CasualUserGuId,
                UserName = data.Data.CasualUserName,
                UserPhone = data.Data.CasualUserName,
                Avatar = data.Data.CasualJoinAvatar,
                Token = data.Data.Token
            };

            return data.Data;
        }

        /// <summary>
        /// Used only by Login and SmsLogin, which post synchronously through it instead of the base
        /// PostAsync. It is built once per HttpAccessor with a new RSAHelper.
        /// </summary>
        private readonly HttpServer _httpUtil = new HttpServer(new RSAHelper());

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="userLoginInput"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public TalviRix_User Login(UserLoginInput userLoginInput)
        {
#pragma warning disable CS0612 // 类型或成员已过时
            // ExpandoObject implements IDictionary<string, object>, so these member names are the
            // keys handed to PostDicData. The two enum values are sent as their int values.
            dynamic postData = new ExpandoObject();
            postData.userPhone = userLoginInput.UserName;
            postData.pwd = userLoginInput.Password;
            postData.loginType = (int)userLoginInput.LoginType;
            postData.elabUser = (int)userLoginInput.ELabUserType;

            var url = Path.Combine(ApiAddress.AbsoluteUri, "api/TalviRix/TalviRixLogin/login");
            // Login is synchronous: it returns only after PostDicData has returned, on the calling
            // thread.
            ResponseResult<TalviRix_User> result = _httpUtil.PostDicData<ResponseResult<TalviRix_User>>(url, postData);

            result.EnsureSuccessStatusCode();

            // TalviRixUser is replaced only after the response passes EnsureSuccessStatusCode. A
            // failed login keeps the previous user.
            this.TalviRixUser = result.data;

#pragma warning restore CS0612 // 类型或成员已过时

            // Returns the same object that was just stored as TalviRixUser.
            return result.data;
        }

        /// <summary>
        /// 用户登录(短信)
        /// </summary>
        /// <param name="smsLoginDto"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public TalviRix_User SmsLogin(SmsLoginDto smsLoginDto)
        {
#pragma warning disable CS0612 // 类型或成员已过时
            // Same shape as Login, with smsCode in place of pwd and no loginType. elabUser is
            // passed through without an int cast.
            dynamic postData = new ExpandoObject();
            postData.userPhone = smsLoginDto.userPhone;
            postData.smsCode = smsLoginDto.smsCode;
            postData.elabUser = smsLoginDto.elabUser;

            var url = Path.Combine(ApiAddress.AbsoluteUri, "api/TalviRix/TalviRixLogin/smslogin");
            ResponseResult<TalviRix_User> result = _httpUtil.PostDicData<ResponseResult<TalviRix_User>>(url, postData);

            result.EnsureSuccessStatusCode();

            // As in Login, TalviRixUser is replaced only after EnsureSuccessStatusCode has
            // returned.
            this.TalviRixUser = result.data;

#pragma warning restore CS0612 // 类型或成员已过时

            return result.data;
        }

        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="userRegister"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<bool> Register(UserRegisterDto userRegister)
        {
            var url = "api/TalviRix/TalviRixLogin/register";

            // Only the four listed fields are copied into the request.
            var rq = new UserRegisterDto()
            {
                userPhone = userRegister.userPhone,
                pwd = userRegister.pwd,
                userType = userRegister.userType,
                smsCode = userRegister.smsCode
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            // The bool is computed after EnsureSuccessStatusCode, by comparing StatusCode with
            // ErrorCode.SUCCESS.
            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="userdata"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<bool> LoginSendAsync(SmsSendInputDto userdata)
        {
            var url = "api/TalviRix/TalviRixLogin/send";

            var rq = new SmsSendInputDto()
            {
                userPhone = userdata.userPhone,
                smsType = userdata.smsType
            };

            // Only userPhone and smsType are sent.
            var data = await PostAsync<Root>(url, rq);
            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 获取用户所有会议
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<TalviRix_Meeting[]> MyMettingsAsync()
        {
            // A GET with no meeting or user id in the url; the reply's Data array is returned
            // after the check.
            var url = "api/TalviRix/TalviRixMeeting/metting";

            var data = await GetAsync<Root<TalviRix_Meeting[]>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 拉取会议信息
        /// </summary>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<TalviRix_Meeting> GetMeetingAsync(string MeetId)
        {
            // MeetId is appended by plain concatenation, and the $ prefix has no placeholders. A
            // null MeetId leaves the url ending in "MeetingsDetails/". This path starts with a
            // slash, while the others do not.
            var url = $"/api/TalviRix/TalviRixMeeting/MeetingsDetails/" + MeetId;

            var data = await GetAsync<Root<TalviRix_Meeting>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 获取会议隶属成员
        /// </summary>
        /// <param name="meet">被隶属的会议</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="ArgumentException"><paramref name="meet"/> 为 <see langword="null" />。</exception>
        internal async Task<TalviRix_MeetingMembersInfo> JoinMeetingAsync(TalviRix_Meeting meet)
        {
            // The login check runs before the null check on meet. A caller that is not logged in
            // gets that message even when meet is also null. Both cases throw ArgumentException.
            if (TalviRixUser == null)
                throw new ArgumentException("必须先登录Elab，才能执行加入会议操作。");
            if (meet == null)
                throw new ArgumentException("无法获取会议数据。", nameof(meet));

            var url = $"api/TalviRix/TalviRixMeeting/MeetingMembersInfo/" + meet.MeetId;

            // The body is an empty string, and the meeting is identified only by the id in the
            // path.
            var data = await PostAsync<Root<TalviRix_MeetingMembersInfo>>(url, "");

            data.EnsureSuccessStatusCode();

            // MeetMember comes from the server reply, but Meeting is set to the object passed in,
            // not a fetched copy. OnlineGuests, the parameterless MeetSelectSecretaryAsync,
            // AddTemplateImageAsync and the WebSocket commands all read these two later.
            MeetMember = data.Data;
            Meeting = meet;

            return data.Data;
        }

        /// <summary>
        /// 获取当前会议的嘉宾成员
        /// </summary>
        /// <param name="guestType">嘉宾类型</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        internal async Task<TalviRix_MeetingMembersInfo[]> OnlineGuests(CustomMembers guestType)
        {
            // Meeting is dereferenced without a null check, so calling this before
            // JoinMeetingAsync throws NullReferenceException here.
            var meetId = Meeting.MeetId;
            // guestType is put into the path by its enum name, through string interpolation.
            var url = $"api/TalviRix/TalviRixMeeting/MeetingMembersGuests/{meetId}/{guestType}";

            var data = await GetAsync<Root<TalviRix_MeetingMembersInfo[]>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 用户内部信息记录
        /// </summary>
        /// <param name="user_Message"></param>
        /// <returns></returns>
        public async Task<int> IMUserMessageAsync(TalviRix_User_Message user_Message)
        {
            var url = "api/TalviRix/TalviRixMeeting/IMUserMessage";

            // Copies the five message fields into a new request.
            var rq = new TalviRix_User_Message()
            {
                UserGuId = user_Message.UserGuId,
                MeetId = user_Message.MeetId,
                MeetRoomNo = user_Message.MeetRoomNo,
                MessageTime = user_Message.MessageTime,
                MessageContent = user_Message.MessageContent,
            };

            // The int in Data is returned as the service sent it.
            var data = await PostAsync<Root<int>>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 返回秘书列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<TalviRix_MeetingMembersInfo>> MeetSelectSecretaryAsync(string MeetId)
        {
            var url = $"api/TalviRix/TalviRixMeeting/MeetSelectSecretary/" + MeetId;

            var data = await GetAsync<Root<List<TalviRix_MeetingMembersInfo>>>(url);

            data.EnsureSuccessStatusCode();

            // Assigning through the property setter resets the cached ordering, so the next read
            // of OrderedMeetMembers orders this new list.
            MeetUserMembers = data.Data;
            return data.Data;
        }

        /// <summary>
        /// 返回秘书列表
        /// </summary>
        /// <returns></returns>
        public Task<List<TalviRix_MeetingMembersInfo>> MeetSelectSecretaryAsync()
        {
            // This overload is not async, so the missing-meeting exception is thrown straight from
            // the call before any Task exists, not when the Task is awaited.
            var meetId = Meeting?.MeetId
                    ?? throw new NullReferenceException("会议标识不存在，可能未参会。");
            return MeetSelectSecretaryAsync(meetId);
        }

        /// <summary>
        /// 返回会议用户列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<TalviRix_MeetingMembersInfo>> SelectMeetingUsers(string MeetId)
        {
            // Unlike MeetSelectSecretaryAsync, the result is not stored in MeetUserMembers and
            // does not affect OrderedMeetMembers.
            var url = $"api/TalviRix/TalviRixMeeting/SelectMeetingUsers/" + MeetId;

            var data = await GetAsync<Root<List<TalviRix_MeetingMembersInfo>>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

       
        /// <summary>
        /// 禁用与解禁群
        /// </summary>
        /// <param name="groupUndo"></param>
        /// <returns></returns>
        public async Task<bool> GroupUndoAsync(TalviRix_IM_GroupUndo groupUndo)
        {
            var url = "api/TalviRix/TalviRixIM/GroupUndo";
            // Only GroupId and MessageSeq are copied into the request.
            var rq = new TalviRix_IM_GroupUndo()
            {
                GroupId = groupUndo.GroupId,
                MessageSeq = groupUndo.MessageSeq,
            };
            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();



            return data.StatusCode == ErrorCode.SUCCESS;
        }
        /// <summary>
        /// 禁用和解禁用户发言
        /// </summary>
        /// <param name="groupBanned"></param>
        /// <returns></returns>
        public async Task<bool> GroupBannedAsync(TalviRix_IM_GroupBanned groupBanned)
        {
            var url = "api/TalviRix/TalviRixIM/GroupBanned";
            // GroupId, Account and ShutUpTime are copied, and ShutUpTime is passed through
            // unchanged.
            var rq = new TalviRix_IM_GroupBanned()
            {
                GroupId = groupBanned.GroupId,
                Account = groupBanned.Account,
                ShutUpTime = groupBanned.ShutUpTime,
            };
            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }
        /// <summary>
        /// 设置群成员昵称
        /// </summary>
        /// <param name="talviRix_IM_SetGroupNameCard"></param>
        /// <returns></returns>
        public async Task<bool> GroupNameCardAsync(TalviRix_IM_SetGroupNameCard talviRix_IM_SetGroupNameCard)
        {
            var url = "api/TalviRix/TalviRixIM/SetGroupNameCard";
            // The three name-card fields are copied into a fresh request.
            var rq = new TalviRix_IM_SetGroupNameCard()
            {
                GroupId = talviRix_IM_SetGroupNameCard.GroupId,
                Member_Account = talviRix_IM_SetGroupNameCard.Member_Account,
                NameCard = talviRix_IM_SetGroupNameCard.NameCard,
            };
            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }
        /// <summary>
        /// 设置群通知
        /// </summary>
        /// <param name="talviRix_IM_GroupSystem"></param>
        /// <returns></returns>
        public async Task<bool> GroupSystemNotificationAsync(TalviRix_IM_GroupSystemMessage talviRix_IM_GroupSystem)
        {
            var url = "api/TalviRix/TalviRixIM/GroupSystemNotification";
            // Only GroupId and Content are sent.
            var rq = new TalviRix_IM_GroupSystemMessage()
            {
                GroupId = talviRix_IM_GroupSystem.GroupId,
                Content = talviRix_IM_GroupSystem.Content,
            };
            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="userPwd"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<bool> UpdatePwdAsync(TalviRixUserPwd userPwd)
        {
            var url = "api/TalviRix/TalviRixLogin/userpwd";

            // The phone, new password and SMS code are copied, and nothing else is sent.
            var rq = new TalviRixUserPwd()
            {
                userPhone = userPwd.userPhone,
                pwd = userPwd.pwd,
                smsCode = userPwd.smsCode
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 指派会议总控权限给他人
        /// </summary>
        /// <param name="toastMaster"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public async Task<bool> ToastMasterAssignAsync(TalviRixUserToastMaster toastMaster)
        {
            var url = "api/TalviRix/TalviRixMeeting/AssignMeetingToastMaster";

            // MeetId, UserGuid and UserGuidAssign are copied from the argument.
            var rq = new TalviRixUserToastMaster()
            {
                MeetId = toastMaster.MeetId,
                UserGuid = toastMaster.UserGuid,
                UserGuidAssign = toastMaster.UserGuidAssign
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 修改当前会议昵称
        /// </summary>
        /// <param name="talviRix_NickName"></param>
        /// <returns></returns>
        public async Task<bool> UpdateUserMeetingNickNameAsync(TalviRix_NickName talviRix_NickName)
        {
            var url = "api/TalviRix/TalviRixMeeting/UpdateUserMeetingNickName";
            // MeetId, MeetingNickName and GuestGuid are copied into the request.
            var rq = new TalviRix_NickName()
            {
                MeetId = talviRix_NickName.MeetId,
                MeetingNickName = talviRix_NickName.MeetingNickName,
                GuestGuid = talviRix_NickName.GuestGuid
            };
            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 用户创建会议
        /// </summary>
        /// <param name="talviRix_Meeting"></param>
        /// <returns></returns>
        public async Task<bool> UserCreateMeetingAsync(TalviRix_CreateMeeting talviRix_Meeting)
        {
            var url = "api/TalviRix/TalviRixMeeting/CreateMeeting";
            // Builds the same request as UserNewMeetingAsync. Only the endpoint differs, and this
            // method returns a bool instead of the meeting.
            var rq = new TalviRix_CreateMeeting()
            {
                MeetTitle = talviRix_Meeting.MeetTitle,
                StartTime = talviRix_Meeting.StartTime,
                EndTime = talviRix_Meeting.EndTime,
                MeetStatus = talviRix_Meeting.MeetStatus,
                MeetOrigin = talviRix_Meeting.MeetOrigin,
                Title = talviRix_Meeting.Title,
                MeetPwd = talviRix_Meeting.MeetPwd,
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 创建会议
        /// </summary>
        /// <param name="talviRix_Meeting"></param>
        /// <returns></returns>
        public async Task<TalviRix_Meeting> UserNewMeetingAsync(TalviRix_CreateMeeting talviRix_Meeting)
        {
            var url = "api/TalviRix/TalviRixMeeting/NewMeeting";

            // The created meeting is returned but not stored in Meeting. Joining it still needs
            // JoinMeetingAsync.
            var rq = new TalviRix_CreateMeeting()
            {
                MeetTitle = talviRix_Meeting.MeetTitle,
                StartTime = talviRix_Meeting.StartTime,
                EndTime = talviRix_Meeting.EndTime,
                MeetStatus = talviRix_Meeting.MeetStatus,
                MeetOrigin = talviRix_Meeting.MeetOrigin,
                Title = talviRix_Meeting.Title,
                MeetPwd = talviRix_Meeting.MeetPwd,
            };

            var data = await PostAsync<Root<TalviRix_Meeting>>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 历史会议
        /// </summary>
        /// <returns></returns>
        public async Task<List<TalviRix_Meeting>> MeetingHistoryAsync()
        {
            var url = "api/TalviRix/TalviRixMeeting/MeetingHistory";

            // A GET with no parameters; the checked list in Data is returned.
            var data = await GetAsync<Root<List<TalviRix_Meeting>>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 修改会议
        /// </summary>
        /// <param name="meetId"></param>
        /// <param name="imGroupId"></param>
        /// <param name="operate"></param>
        /// <returns></returns>
        public async Task<int> UpdateMeeting(string meetId, string imGroupId, CustomMeeting operate)
        {
            var url = $"api/TalviRix/TalviRixMeeting/UpdateMeeting";

            // operate travels as customMeeting next to the meeting and IM group ids, and the int
            // in Data is returned.
            var req = new MeetingIMGroup()
            {
                MeetId = meetId,
                IMGroupId = imGroupId,
                customMeeting = operate
            };

            var data = await PostAsync<Root<int>>(url, req);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

         /// <summary>
        ///  拉取活动配置数据
        /// </summary>
        /// <returns></returns>
        public async Task<List<TemplateElementBase>> MettingTemplateAsync(string meetId)
        {
            var url = "api/TalviRix/TalviRixTemplate/TemplateElement";

            // The meeting id is wrapped in a TemplateElementBaseSon, and that object is posted as
            // the body.
            var req = new TemplateElementBaseSon()
            {
                MeetId = meetId
            };

            var data = await PostAsync<Root<List<TemplateElementBase>>>(url, req);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 添加活动配置
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="template"/>为<see langword="null"/>。</exception>
        public async Task InsertTemplateElement(TemplateInfo template)
        {
            // The null check runs before any request is made.
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            var url = "api/TalviRix/TalviRixTemplate/SaveTemplateElement";

            // ToTemplateElementBase builds the body. Update and Delete use the same conversion and
            // differ only by endpoint.
            var req = template.ToTemplateElementBase();

            var data = await PostAsync<Root>(url, req);

            data.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// 修改活动配置
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="template"/>为<see langword="null"/>。</exception>
        public async Task UpdateTemplateElement(TemplateInfo template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            var url = "api/TalviRix/TalviRixTemplate/UpdateTemplateElement";

            // Same conversion as InsertTemplateElement, posted to the update endpoint.
            var req = template.ToTemplateElementBase();

            var data = await PostAsync<Root>(url, req);

            data.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// 删除模板配置
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="template"/>为<see langword="null"/>。</exception>
        public async Task DeleteTemplateElement(TemplateInfo template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }

            var url = "api/TalviRix/TalviRixTemplate/DeleteTemplateElement";

            // Same conversion again; the delete endpoint receives the whole converted template.
            var req = template.ToTemplateElementBase();
            var data = await PostAsync<Root>(url, req);
            data.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// 添加模板图片
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="NullReferenceException">无法获取会议信息，可能未登录。</exception>
        /// <exception cref="FileNotFoundException">上传的文件不存在。</exception>
        public async Task<TemplateImageInfo> AddTemplateImageAsync(string filePath)
        {
            // Both preconditions are checked before the file is read: a joined meeting, and an
            // existing file.
            if (Meeting?.MeetId == null)
                throw new NullReferenceException("无法获取会议信息，可能未登录。");
            if (!File.Exists(filePath))
                throw new FileNotFoundException("上传的文件不存在。", filePath);

            var url = "api/TalviRix/TalviRixTemplate/AddTemplateImage";

            // The whole file is loaded into memory with ReadAllBytes. MeetId goes as its own form
            // field, and the file name is sent as the part's file name.
            var content = new MultipartFormDataContent
            {
                { new StringContent(Meeting.MeetId) ,"MeetId"},
                { new ByteArrayContent(File.ReadAllBytes(filePath)),"\"file\"", Path.GetFileName(filePath)}, // 此处的对应的 file name 参见后台 AddTemplateImage 方法中对参数进行的自定义命名
            };

            // filePath is passed to Upload together with the already built content.
            var data = await Upload<Root<TemplateImageInfo>>(content, url, filePath);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        ///  获取推流地址
        /// </summary>
        /// <returns></returns>
        public async Task<TalviRix_StreamAddress> SelectSertamAddressAsync()
        {
            var url = "api/TalviRix/TalviRixSertamAddress/SelectSertamAddress";

            // A GET with no parameters; the checked stream address in Data is returned.
            var data = await GetAsync<Root<TalviRix_StreamAddress>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        public async Task<bool> UpdateSertamAddressAsync(TalviRix_StreamAddress streamAddress)
        {
            var url = "api/TalviRix/TalviRixSertamAddress/UpdateSertamAddress";

            // Only StreamAddress is copied, so any other field on the argument is not sent.
            var rq = new TalviRix_StreamAddress()
            {
                StreamAddress = streamAddress.StreamAddress,
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        public async Task<TalviRix_CountDown> SelectCountDownAsync()
        {
            var url = "api/TalviRix/TalviRixSertamAddress/SelectCountDown";

            // A GET with no parameters, returning the checked countdown settings.
            var data = await GetAsync<Root<TalviRix_CountDown>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        public async Task<bool> UpdateCountDownAsync(TalviRix_CountDown talviRix_CountDown)
        {
            var url = "api/TalviRix/TalviRixSertamAddress/UpdateCountDown";

            // CountDownTime and CountDown are the only fields sent.
            var rq = new TalviRix_CountDown()
            {
                CountDownTime = talviRix_CountDown.CountDownTime,
                CountDown = talviRix_CountDown.CountDown,
            };

            var data = await PostAsync<Root>(url, rq);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 置顶 - 上移和下移
        /// </summary>
        /// <returns></returns>
        public async Task Guest1SetTopAsync(string meetId, string oldTop, string topPrev, string newTop, string topNext)
        {
            var url = "api/TalviRix/TalviRixMeeting/GuestsIstop";

            // The four member ids are passed through without any validation here. Null values are
            // sent as they are.
            var model = new Renrilio_IsTop
            {
                MeetId = meetId,
                MembersUserId_Old = oldTop,                          // 修改前置顶嘉宾
                MembersUserId_NewBefore = topPrev,              // 修改前移动嘉宾的id
                MembersUserId_New = newTop,        // 修改人Id
                MembersUserId_NewNext = topNext               // 修改后嘉宾的id
            };
            // Only the status is checked; nothing is returned to the caller.
            var data = await PostAsync<Root>(url, model);

            data.EnsureSuccessStatusCode();

        }

        /// <summary>
        /// 添加互动
        /// </summary>
        /// <param name="talviRix_Even"></param>
        /// <returns></returns>
        public async Task<bool> LinkTheMicMeetingsAsync(TalviRix_EvenMichaelInfo talviRix_Even)
        {
            var url = $"api/TalviRix/RenriLioWeb/LinkTheMicMeetings";

            // The caller's object is posted as is, and the result is whether StatusCode equals
            // ErrorCode.SUCCESS.
            var data = await PostAsync<Root>(url, talviRix_Even);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }

        /// <summary>
        /// 获取互动列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<TalviRix_EvenMichaelInfo>> SelectLinkTheMicMeetingsAsync(string MeetId)
        {
            // MeetId is appended by concatenation, as in GetMeetingAsync but without a leading
            // slash.
            var url = $"api/TalviRix/RenriLioWeb/SelectLinkTheMicMeetings/" + MeetId;

            var data = await GetAsync<Root<List<TalviRix_EvenMichaelInfo>>>(url);

            data.EnsureSuccessStatusCode();

            return data.Data;
        }

        /// <summary>
        /// 删除互动列表
        /// </summary>
        /// <param name="talviRix_Even"></param>
        /// <returns></returns>
        public async Task<bool> DeleteLinkTheMicMeetingsAsync(TalviRix_EvenMichaelInfo talviRix_Even)
        {
            var url = $"api/TalviRix/RenriLioWeb/DeleteLinkTheMicMeetings";

            // The object to delete is posted whole, as given.
            var data = await PostAsync<Root>(url, talviRix_Even);

            data.EnsureSuccessStatusCode();

            return data.StatusCode == ErrorCode.SUCCESS;
        }
    }
}
