using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Caliburn.Micro;
using MeldaVex.DapperFramework.Entity;
using TalviRix.Client;
using TalviRix.Client.Accessors;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using TalviRix.Elder;
using TalviRix.Tests.Server;
using Xunit;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// One meeting on the server stand-in, made the way the client makes it: an authorized host
    /// signs in through HttpAccessor.Login, creates the meeting and joins it; members sign in,
    /// join (JoinMeetingAsync) and open their message socket.
    /// </summary>
    public sealed class RoomFixture : IDisposable
    {
        private int phones;
        public ServerFixture Server { get; } = new ServerFixture();
        public HttpAccessor Host { get; }
        public TalviRix_Meeting Meeting => Host.Meeting;

        public RoomFixture()
        {
            Host = Member(host: true).GetAwaiter().GetResult();
        }

        /// <summary>A signed-in member of the meeting (the host first creates it) with an open socket.</summary>
        public async Task<HttpAccessor> Member(bool host = false)
        {
            var phone = "1371" + Interlocked.Increment(ref phones).ToString("D7");
            const string login = "api/TalviRix/TalviRixLogin/";
            Server.Post(login + "send", new { userPhone = phone, smsType = 0 });
            var code = (string)Server.Get("test/sms/" + phone)["data"];
            Server.Post(login + "register", new { userPhone = phone, pwd = MD5Helper.MakeSign("abc123"), userType = 1, smsCode = code });
            Server.PointClientAtMe();
            var http = new HttpAccessor();
            http.Login(new UserLoginInput { UserName = phone, Password = MD5Helper.MakeSign("abc123"), LoginType = UserLoginType.Password, ELabUserType = ELabUserType.LiveMaster });
            var meeting = host ? null : Meeting;
            if (host)
            {
                Server.Post("test/authorize", new { userPhone = phone, days = 30 });
                meeting = await http.UserNewMeetingAsync(new TalviRix_CreateMeeting
                {
                    MeetTitle = "room", MeetOrigin = "o", Title = "p", MeetPwd = "2468",
                    StartTime = DateTime.Now, EndTime = DateTime.Now.AddHours(1),
                });
            }
            await Join(http, meeting);
            await http.OpenWsClientAsync();
            return http;
        }

        /// <summary>HttpAccessor.JoinMeetingAsync (internal), as IntoMeetingViewModel calls it.</summary>
        public static Task<TalviRix_MeetingMembersInfo> Join(HttpAccessor http, TalviRix_Meeting meeting) =>
            (Task<TalviRix_MeetingMembersInfo>)typeof(HttpAccessor).GetMethod("JoinMeetingAsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(http, new object[] { meeting });

        /// <summary>The container as AppBootstrapper registers the room's parts, for one member.</summary>
        public static IContainer Container(HttpAccessor http, TrtcAccessor trtc)
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
            builder.RegisterType<WindowAccessor>().SingleInstance();
            builder.RegisterInstance(http);
            builder.RegisterInstance(trtc);
            builder.RegisterType<ObsDirectorAccessor>().SingleInstance();
            builder.RegisterType<InformsViewModel>();
            builder.RegisterType<VideoOrAudioSettingViewModel>();
            builder.RegisterType<EvenMichaelPersonnelViewModel>();
            builder.RegisterType<LiveVideoViewModel>();
            builder.RegisterType<MultiVideoItemViewModel>();
            builder.RegisterType<TimeCountDownViewModel>().SingleInstance();
            var container = builder.Build();
            IoC.GetInstance = (type, key) => container.Resolve(type);
            return container;
        }

        /// <summary>The socket commands a member receives from now on.</summary>
        public static BlockingCollection<WSMessageInfo> Inbox(HttpAccessor http)
        {
            var inbox = new BlockingCollection<WSMessageInfo>();
            http.WsMessageReceived += (s, e) => inbox.Add(e.Args);
            return inbox;
        }

        /// <summary>The next received command of that value (sends are not ordered).</summary>
        public static WSMessageInfo Take(BlockingCollection<WSMessageInfo> inbox, CustomCommand command)
        {
            while (true)
            {
                Assert.True(inbox.TryTake(out var message, 5000), "no " + command);
                if (message.Command == command) return message;
            }
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (var until = DateTime.Now.AddSeconds(5); !condition(); Thread.Sleep(10))
                Assert.True(DateTime.Now < until, "timed out");
        }

        public void Dispose() => Server.Dispose();
    }
}
