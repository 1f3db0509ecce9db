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
using static TalviRix.Tests.Server.Steps;

namespace TalviRix.Tests.Jobs
{
    /// <summary>
    /// One meeting on the server stand-in, made the way the client makes it: an authorized host
    /// signs in through HttpAccessor.Login, creates the meeting and joins it; members sign in,
    /// join (JoinMeetingAsync) and open their message socket.
    /// </summary>
    public sealed class RoomFixture : IDisposable
    {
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
            var http = await SignedIn(Server, NewPhone(), host ? 30 : (int?)null);
            await Join(http, host ? await NewMeeting(http, "room") : Meeting);
            await http.OpenWsClientAsync();
            return http;
        }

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

        public void Dispose() => Server.Dispose();
    }
}
