/*
 * Caliburn.Micro bootstrapper that builds an Autofac container and routes the framework's service
 * lookups, property injection and unhandled-exception handling through it. The constructor hooks
 * the AppDomain and task-scheduler exception events and then calls Initialize, which runs
 * Configure to register services and view models. At startup the login view model is shown as the
 * root window, and at exit the chat SDK session is logged out.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Common;
using TalviRix.Client.Views;
using TalviRix.Client.Views.Director;
using TalviRix.Client.Views.Logins;
using TalviRix.Client.Views.LiveBroadcast;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace TalviRix.Client
{
    public class AppBootstrapper : BootstrapperBase
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        private IContainer container;

        /// <summary>
        /// The exception handlers are attached before Initialize, so failures raised while the
        /// container is configured are also logged and shown.
        /// </summary>
        public AppBootstrapper()
            : base(useApplication: true)
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => HandleApplicationException(e.ExceptionObject as Exception);
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (sender, e) => HandleApplicationException(e.Exception);

            Initialize();
        }


        /// <summary>
        /// The container is built once here and stored in the field that GetInstance,
        /// GetAllInstances and BuildUp read, so those cannot work before Configure has run.
        /// </summary>
        protected override void Configure()
        {
            CaliburnExtension.Config();

            // Types without SingleInstance use Autofac's default lifetime, so each resolve gives a
            // new object. The window manager, event aggregator, accessors and ini helper are
            // shared for the whole application.
            var builder = new ContainerBuilder();

            //注册窗口管理
            builder.RegisterType<WindowManager>().As<IWindowManager>().SingleInstance();

            //注册事件管理
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();

            //注册UI
            builder.RegisterType<WindowAccessor>().SingleInstance();

            //注册数据库
            builder.RegisterType<DataAccessor>().SingleInstance();
            //注册接口
            builder.RegisterType<HttpAccessor>().SingleInstance();
            builder.RegisterType<TrtcAccessor>().SingleInstance();
            builder.RegisterType<ObsDirectorAccessor>().SingleInstance();

            //注册ini管理
            builder.RegisterType<ConfigIniHelper>().SingleInstance();
            
            //注册页面
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<HomePageViewModel>();
            builder.RegisterType<LoginPageViewModel>();
            builder.RegisterType<JoinMeetingPageViewModel>();
            builder.RegisterType<FindPwdPageViewModel>();
            builder.RegisterType<AddMeetingMembersSetingViewModel>();
            builder.RegisterType<IntoMeetingViewModel>();
            builder.RegisterType<ChatBoxViewModel>();
            builder.RegisterType<InformsViewModel>();
            builder.RegisterType<EntryViewModel>();
            builder.RegisterType<VideoOrAudioSettingViewModel>();
            builder.RegisterType<MiniLocalVideoViewModel>();
            builder.RegisterType<EvenMichaelPersonnelViewModel>();
            builder.RegisterType<LiveBroadcastViewModel>();
            builder.RegisterType<AttendeesViewModel>();
            builder.RegisterType<LiveVideoViewModel>();
            builder.RegisterType<MultiVideoItemViewModel>();
            builder.RegisterType<CloseLiveBroadcastViewModel>();
            // Unlike the other view models, the countdown view model is shared, so every consumer
            // gets the same instance and its state.
            builder.RegisterType<TimeCountDownViewModel>().SingleInstance();
            builder.RegisterType<ScreenSharingTipsViewModel>();
            builder.RegisterType<JoinMeetingViewModel>();
            builder.RegisterType<CreateMeetingViewModel>();
            builder.RegisterType<InvitateViewModel>();
            builder.RegisterType<KickedOfflineViewModel>();
            builder.RegisterType<DirectorCenterViewModel>();
            builder.RegisterType<RealtimeViewModel>();
            builder.RegisterType<ChatManageViewModel>();
            builder.RegisterType<MaterialManageViewModel>();
            builder.RegisterType<DirectorSettingViewModel>();
            builder.RegisterType<LiveStreamExpansionViewModel>();
            builder.RegisterType<LiveChatBoxExpansionViewModel>();
            builder.RegisterType<DirectorTemplateSettingViewModel>();
            builder.RegisterType<NewDirectorTemplateViewModel>();
            builder.RegisterType<SelectDirectorTemplateViewModel>();
            //自动注册素材视图模型类型
            builder.RegisterAssignableAssemblyTypes<MaterialViewModel>(SelectAssemblies()).AsSelf();
            //自动注册控件类型（用于创建可写窗体内容）
            builder.RegisterAssignableAssemblyTypes<IWidgetScreen>(SelectAssemblies()).AsSelf();

            // The scanned registrations above add every concrete MaterialViewModel and
            // IWidgetScreen type from SelectAssemblies() as its own type. This is what lets
            // MaterialExtension.ToViewModel resolve a view model by its concrete type.
            container = builder.Build();
        }

        /// <summary>
        /// 程序进入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // Ignores the startup arguments; the first window is always the login view.
            DisplayRootViewFor<LoginViewModel>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            LogoutTIM();
        }

        /// <summary>
        /// Logout and SDK cleanup share one try, so if logout throws, UninitTim is skipped. The
        /// failure is logged as a warning and does not interrupt application exit.
        /// </summary>
        private void LogoutTIM()
        {
            try
            {
                TImSdk.TImSdkService.GetInstance.TIMLogout();
                TimSdkExtension.UninitTim();
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "注销登录异常。");
            }
        }

        /// <summary>
        /// A null or empty key resolves by type, and any other key resolves by key. A null result
        /// becomes a NullReferenceException that names the requested service type.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            return (string.IsNullOrEmpty(key)
                ? container.Resolve(service)
                : container.ResolveKeyed(key, service)) ?? throw new NullReferenceException(string.Format("无法由容器生成实例，可能未注册模块：{0}", service));
        }

        /// <summary>
        /// Asks Autofac for IEnumerable&lt;service&gt;, for example
        /// IEnumerable&lt;IWidgetScreen&gt;, which Autofac fills from every registration of that
        /// service.
        /// </summary>
        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return container.Resolve(typeof(IEnumerable<>).MakeGenericType(service)) as IEnumerable<object>;
        }

        /// <summary>
        /// Fills the settable properties of an object the container did not create.
        /// </summary>
        protected override void BuildUp(object instance)
        {
            container.InjectProperties(instance);
        }

        /// <summary>
        /// The base handler runs first; the exception is then logged as fatal and shown to the
        /// user.
        /// </summary>
        protected override void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            base.OnUnhandledException(sender, e);
            HandleApplicationException(e.Exception);
        }

        /// <summary>
        /// 处理程序未捕获的异常
        /// </summary>
        /// <param name="ex"></param>
        private void HandleApplicationException(Exception ex)
        {
            // The AppDomain event's ExceptionObject is not always an Exception. In that case the
            // "as" cast yields null and the event is ignored.
            if (ex == null) return;

            logger.Fatal(ex);
            MessageBox.Show(ex.ToMessageLines(), "程序内部错误");
        }
    }
}
