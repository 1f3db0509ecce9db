/*
 * Hosts the expanded live-stream window and its view model, which keeps a set of material view
 * models active together. ResetMaterials swaps the shown materials for clones of the given ones
 * and starts every playable one. WebSocket messages from HttpAccessor can switch multi-camera
 * materials to a new leader stream. The window can move itself to the last monitor and maximize
 * there. The view model refuses to close while the director center screen is active.
 */
using TalviRix.Client.Accessors;
using TalviRix.Client.Views;
using MeldaVex.DapperFramework.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Windows;
using System.Windows.Interop;
using ELab.Widgets;
using Caliburn.Micro;
using Autofac;
using NLog;
using SunTaiLibrary;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// LiveStreamExpansionView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveStreamExpansionView : Window
    {
        public LiveStreamExpansionView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing on a single monitor; otherwise it targets the last entry of
        /// Screen.AllScreens.
        /// </summary>
        public void MaxmizeInLastMonitor()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            if (screens.Length > 1)
            {
                var screen = screens.Last();
                var interopHelper = new WindowInteropHelper(this);
                // EnsureHandle creates the native handle even before the window is shown, so the
                // Win32 calls have a target. Moving to the working area's top-left first makes the
                // maximize that follows happen on that monitor.
                var hwndHandle = interopHelper.EnsureHandle();
                // 移到窗口
                Win32Helper.MoveWindow(
                    hwndHandle,
                    screen.WorkingArea.X, screen.WorkingArea.Y,
                    (int)this.Width, (int)this.Height, false);
                // 触发窗口最大化
                Win32Helper.SendMessage(hwndHandle, Win32Helper.WM_SYSCOMMAND, Win32Helper.SC_MAXIMIZE, IntPtr.Zero);
            }
        }
    }





    /// <summary>
    /// AllActive conductor: every item in Items is active at the same time while the conductor is
    /// active.
    /// </summary>
    public class LiveStreamExpansionViewModel : Conductor<MaterialViewModel>.Collection.AllActive
    {
        public event EventHandler<ViewLoadedEventArgs<LiveStreamExpansionView>> ViewLoaded;

        private readonly ILifetimeScope lifetimeScope;
        private readonly HttpAccessor httpAccessor;

        public LiveStreamExpansionViewModel(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
            ChatBoxScreen = lifetimeScope.Resolve<ChatBoxViewModel>();

            httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
            httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;



        }

        private bool isExpansion;
        public bool IsExpansion
        {
            get { return isExpansion; }
            internal set
            {
                if (isExpansion == value) return;
                isExpansion = value;
                this.OnPropertyChanged(_ => IsExpansion);
            }
        }

        public IScreen ChatBoxScreen { get; }


        private DirectorCenterViewModel directorCenterScreen;
        public DirectorCenterViewModel DirectorCenterScreen
        {
            get { return directorCenterScreen; }
            internal set
            {
                if (Equals(directorCenterScreen, value)) return;
                directorCenterScreen = value;
                this.OnPropertyChanged(_ => DirectorCenterScreen);
            }
        }


        private TemplateInfoViewModel currentTemplate;
        public TemplateInfoViewModel CurrentTemplate
        {
            get { return currentTemplate; }
            set
            {
                if (Equals(currentTemplate, value)) return;
                currentTemplate = value;
                this.OnPropertyChanged(_ => CurrentTemplate);
            }
        }




        public bool CanDiagramResize => false;



        /// <summary>
        /// The old materials are deactivated with close set to true, so they release their
        /// resources (the music and TRTC materials stop playback) before the new clones are
        /// activated.
        /// </summary>
        internal void ResetMaterials(TemplateInfoViewModel template, IEnumerable<MaterialViewModel> materials)
        {
            CurrentTemplate = template;
            this.DeactivateAll<MaterialViewModel>(true);
            // 这个克隆的素材怎么活激活状态不了解，卸载掉避免有什么副作用
            var clones = materials.Select(dd => dd.Clone() as MaterialViewModel);
            // Select is lazy, so Clone runs while ActivateAll enumerates, and the given instances
            // themselves are not passed in. Playback then starts on a snapshot of the playable
            // items. For TRTC materials, Play already ran in OnActivate, and its play-state flag
            // makes this second call return early.
            this.ActivateAll(clones);


            // 播放音乐/视频等
            Items.OfType<IPlayableMaterial>().ToArray().ForEach(dd => dd.Play());
        }

        private void HttpAccessor_WsMessageReceived(object sender, EventArgs<MeldaVex.DapperFramework.Entity.WSMessageInfo> e)
        {
            if (e.Args.Command == CustomCommand.UpdateLeader)
            {
                // 将多画面素材的主画面切为刚才设置的guids
                var operated = e.Args.SocketCommand?.OperatingUserGuid;
                // The null-conditional read also yields null when SocketCommand itself is missing,
                // and that case returns as well.
                if (operated == null) return;
                Items.OfType<Views.MultiCameraMaterialViewModel>().Apply(dd => dd.ChangeToMembersBigStream(operated));
            }
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // With no subscribers, no event args are built. The view goes through an as-cast, so
            // View is null for any other view type.
            if (ViewLoaded == null)
            {
                return;
            }

            var args = new ViewLoadedEventArgs<LiveStreamExpansionView>();
            args.View = view as LiveStreamExpansionView;
            ViewLoaded?.Invoke(this, args);
        }


        /// <summary>
        /// Passing false to the callback vetoes the close while the director center screen is
        /// active. DirectorCenterScreen is read without a null check, so it must already be
        /// assigned.
        /// </summary>
        public override void CanClose(Action<bool> callback)
        {
            // 直播过程中禁止关闭
            if (DirectorCenterScreen.IsActive)
            {
                callback(false);
            }
            else
            {
                base.CanClose(callback);
            }
        }
    }

    /// <summary>
    /// Playback contract for materials; ResetMaterials calls Play on every item that implements it.
    /// </summary>
    public interface IPlayableMaterial
    {
        void Play();

        void Stop();
    }
}
