/*
 * Provides a borderless window base class whose chrome (icon, title area, system buttons and
 * update menu) comes from its control template. The static constructor creates the routed
 * commands, and the instance constructor binds them to handlers, so template buttons using these
 * commands reach the minimize, maximize, restore, close and dialog hooks here. Once the native
 * window exists, the caption and thick frame styles are stripped, and a message hook fits
 * maximized size to the monitor's work area. OnApplyTemplate fetches named template parts and
 * wires mouse handlers, and UpdateSystemCommandButton keeps the maximize and restore buttons in
 * step with WindowState. Subclasses override the virtual Do* and key methods.
 */
namespace Telratix.UI
{
    #region 命名空间...

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using System.Windows.Media;

    using Telratix.UI.Dialog;
    using Microsoft.Win32;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Configuration;
    #endregion

    public class DewWindow : Window
    {
        #region 成员变量...

        // 窗口标题的元素(鼠标按下此区域后可以实现窗口拖动功能)...
        private Border m_TitleTextArea = null;
        // 窗体的图标...
        private System.Windows.Controls.Image m_ImageIcon = null;
        // 系统按钮(最大化按钮, 最小化按钮，默认按钮, 关闭按钮)...
        private Button m_MaximizeButton = null;
        private Button m_MinimizeButton = null;
        private Button m_RestoreButton = null;
        private Button m_CloseButton = null;
        /// <summary>
        /// Resolved from the template part named Updatemenu in OnApplyTemplate, so it stays null
        /// until a template is applied; SysUpdateCommand opens it.
        /// </summary>
        private ContextMenu m_UpdateMenu = null;
        /// <summary>
        /// The password and help items are template parts; their PreviewMouseDown handlers open the
        /// password form and the help file respectively.
        /// </summary>
        private MenuItem m_PasswordMenuItem=null;
        private MenuItem m_HelpMenuItem = null;
        /// <summary>
        /// Template part named cmd; its PreviewMouseDown goes to MenuButton_MouseLeftButtonDown,
        /// which is empty here.
        /// </summary>
        private Button m_MenuButton = null;


        #endregion

        #region 组件属性...
 
        // 是否显示标题栏的图标...
        public static readonly DependencyProperty ShowTitleIconProperty = DependencyProperty.Register("ShowTitleIcon", typeof(bool), typeof(DewWindow));
        // 动画效果被启用...
        public static readonly DependencyProperty EnableAnimationProperty = DependencyProperty.Register("EnableAnimation", typeof(bool), typeof(DewWindow), new PropertyMetadata(false));
        // 动画效果的高度...
        public static readonly DependencyProperty AnimationHeightProperty = DependencyProperty.Register("AnimationHeight", typeof(double), typeof(DewWindow), new PropertyMetadata(0.0d));
        public static readonly DependencyProperty CaptionVisibilityProperty = DependencyProperty.Register("CaptionVisibility", typeof(Visibility), typeof(DewWindow), new PropertyMetadata(Visibility.Visible));
        // 标题栏描述内容...
        public static readonly DependencyProperty DescProperty = DependencyProperty.Register("Desc", typeof(string), typeof(DewWindow), new PropertyMetadata(string.Empty));
        // 印机菜单栏...
        public static readonly DependencyProperty PrinterTitleProperty = DependencyProperty.Register("PrinterTitle", typeof(string), typeof(DewWindow), new PropertyMetadata(string.Empty));
        /// <summary>
        /// MessageTitle, Desc and PrinterTitle default to an empty string rather than null, so
        /// their getters can call ToString on the stored value from the start.
        /// </summary>
        public static readonly DependencyProperty MessageTitleProperty = DependencyProperty.Register("MessageTitle", typeof(string), typeof(DewWindow), new PropertyMetadata(string.Empty));
        // 标题栏双击最大化有效...
        public static readonly DependencyProperty DoubleClickMaximizeProperty = DependencyProperty.Register("DoubleClickMaximize", typeof(bool), typeof(DewWindow));
        /// <summary>
        /// Registered without metadata, so TitleBackground starts as null, and the bool properties
        /// registered the same way start as false.
        /// </summary>
        public static readonly DependencyProperty TitleBackgroundProperty = DependencyProperty.Register("TitleBackground", typeof(Brush), typeof(DewWindow));
        // 显示最大化, 最小化, 恢复窗口大小按钮...
        public static readonly DependencyProperty ShowMinButtonProperty = DependencyProperty.Register("ShowMinButton", typeof(bool), typeof(DewWindow));
        /// <summary>
        /// Both start false; DewWindow_Loaded overwrites them for the CanMinimize and NoResize
        /// modes and leaves them alone otherwise.
        /// </summary>
        public static readonly DependencyProperty ShowMaxButtonProperty = DependencyProperty.Register("ShowMaxButton", typeof(bool), typeof(DewWindow));
        
        #endregion
        #region 组件方法...
        /// <summary>
        /// Binds each routed command created in the static constructor to its execute and
        /// can-execute handlers on this window. It then caps the size, centers the window and hooks
        /// the load, source-initialized and key events. The command fields are already non-null
        /// here because the static constructor runs before any instance.
        /// </summary>
        public DewWindow()
            : base()
        {
          
            this.CommandBindings.Add(new CommandBinding(DewWindow.SysMinCommand, SysMinCommandExecute, SysMinCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.SysMaxCommand, SysMaxCommandExecute, SysMaxCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.SysResCommand, SysResCommandExecute, SysResCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.SysCloseCommand, SysCloseCommandExecute, SysCloseCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.SysUpdateCommand, SysUpdateCommandExecute, SysUpdateCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.PrinterDialogOpenCommand, PrinterDialogOpenCommandExecute, PrinterDialogOpenCommandCanExecute));
            this.CommandBindings.Add(new CommandBinding(DewWindow.MessageTitleDialogOpenCommand, MessageTitleDialogOpenCommandExecute, MessageTitleDialogOpenCommandCanExecute));
            // The caps come from the primary screen only, so the window cannot grow past the
            // primary screen's maximized size even on a larger monitor.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            this.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            WindowStartupLocation = WindowStartupLocation.CenterScreen; 
            this.Loaded += new RoutedEventHandler(DewWindow_Loaded);
            // The native handle exists only from SourceInitialized on, so the message hook is
            // installed there rather than here.
            SourceInitialized += new EventHandler(DewWindow_SourceInitialized);
            this.KeyUp += new KeyEventHandler(KeyPressed);
            // KeyUp and KeyDown forward to KeyPressed and KeyDownPressed, which are empty here;
            // subclasses override them to react to keys.
            this.KeyDown += new KeyEventHandler(KeyDownPressed);
        }

        public virtual void KeyDownPressed(object sender, KeyEventArgs e)
        {
        }

        public virtual void KeyPressed(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Sets the command fields before any instance constructor binds them. The style-key
        /// override makes WPF use the theme style keyed by DewWindow, which supplies the named
        /// parts OnApplyTemplate expects.
        /// </summary>
        static DewWindow()
        {
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DewWindow), new FrameworkPropertyMetadata(typeof(DewWindow)));
            SysCloseCommand = new RoutedCommand();
            SysUpdateCommand = new RoutedCommand();
            SysMinCommand = new RoutedCommand();
            SysResCommand = new RoutedCommand();
            SysMaxCommand = new RoutedCommand();
            PrinterDialogOpenCommand = new RoutedCommand();
            MessageTitleDialogOpenCommand = new RoutedCommand();
        }
         /// <summary>
         /// Public fields initialized empty; nothing in this class reads or writes them afterwards.
         /// </summary>
         public string GrpAll = "";
         public string UserAll = "";
         public string GrpAll_PJZ = "";
         
         
        private void DewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // CanMinimize shows only the minimize button; CanResize and CanResizeWithGrip keep
            // whatever values were set before load.
            if (ResizeMode == ResizeMode.CanMinimize)
            {
                ShowMinButton = true;
                ShowMaxButton = false;
            }
            else if (ResizeMode == ResizeMode.NoResize)
            {
                ShowMinButton = false;
                ShowMaxButton = false;
            }
            // Called with null sender and arguments; the handler is empty and ignores both.
            MenuButton_MouseLeftButtonDown(null,null);
        }
         

        private void DewWindow_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource hwndSource = HwndSource.FromHwnd(hwnd);
            // From here on, WindowProc sees each message for this window ahead of WPF's own
            // handling.
            hwndSource.AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Acts only on WM_GETMINMAXINFO and sets handled so the default size computation is
        /// skipped. For every other message handled stays false, so the returned zero is ignored
        /// and normal processing continues.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // WM_GETMINMAXINFO (系统MDI窗口最大化时遮挡任务栏显示...
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }
            return (System.IntPtr)(0);
        }

        /// <summary>
        /// Rewrites the maximize position and size so a maximized window fills the work area of the
        /// monitor MonitorFromWindow picks, leaving the taskbar visible. Position is relative to
        /// that monitor's top-left corner. Example: a 1920x1080 monitor with a 40 px taskbar at the
        /// bottom has work area 0,0-1920,1040, giving position (0,0) and size 1920x1040. With a 60
        /// px taskbar on the left, the position becomes (60,0) and the size 1860x1080.
        /// </summary>
        private static void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            // Starts from the structure the OS filled in, so the tracking sizes it holds are
            // written back unchanged.
            Win32Interop.MINMAXINFO mmi = (Win32Interop.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32Interop.MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            IntPtr monitor = Win32Interop.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // With no monitor handle, the structure is copied back as received.
            if (monitor != IntPtr.Zero)
            {
                Win32Interop.MONITORINFO monitorInfo = new Win32Interop.MONITORINFO();
                Win32Interop.GetMonitorInfo(monitor, monitorInfo);
                Win32Interop.RECT rcWorkArea = monitorInfo.rcWork;
                Win32Interop.RECT rcMonitorArea = monitorInfo.rcMonitor;
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }
            // Copies the edited structure back into the buffer the OS passed in lParam; without
            // this write the new values would never reach the OS.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

       /// <summary>
        /// 显示图标
       /// </summary>
        public bool ShowTitleIcon
        {
            get { return (bool)GetValue(ShowTitleIconProperty); }
            set { SetValue(ShowTitleIconProperty, value); }
        }
        



        public bool EnableAnimation
        {
            get
            {
               
                return (bool)GetValue(EnableAnimationProperty); 
            }
            set
            {
               
                SetValue(EnableAnimationProperty, value); 
            }
        }
        public double AnimationHeight
        {
            get { return (double)GetValue(AnimationHeightProperty); }
            set { SetValue(AnimationHeightProperty, value); }
        }
        public Visibility CaptionVisibility
        {
            get
            {
                return (Visibility)GetValue(CaptionVisibilityProperty);
            }
            set
            {
                SetValue(CaptionVisibilityProperty, value);
            }
        }
        public string Desc
        {
            get
            {
                return GetValue(DescProperty).ToString();
            }
            set
            {
                SetValue(DescProperty, value);
            }
        }
        /// <summary>
        /// 印机菜单栏
        /// </summary>
        public string PrinterTitle
        {
            get
            {
                return GetValue(PrinterTitleProperty).ToString();
            }
            set
            {
                SetValue(PrinterTitleProperty, value);
            }
        }


        public string MessageTitle
        {
            get
            {
                return GetValue(MessageTitleProperty).ToString();
            }
            set
            {
                SetValue(MessageTitleProperty, value);
            }
        }
        public bool DoubleClickMaximize
        {
            get
            {
               
                return (bool)GetValue(DoubleClickMaximizeProperty);
            }
            set
            {
               
                SetValue(DoubleClickMaximizeProperty, value);
            }
        }
        public Brush TitleBackground
        {
            get
            {
                return (Brush)GetValue(TitleBackgroundProperty);
            }
            set
            {
                SetValue(TitleBackgroundProperty, value);
            }
        }
        public bool ShowMinButton
        {
            get
            {
                return (bool)GetValue(ShowMinButtonProperty);
            }
            set
            {
                SetValue(ShowMinButtonProperty, value);
            }
        }
        public bool ShowMaxButton
        {
            get
            {
                return (bool)GetValue(ShowMaxButtonProperty);
            }
            set
            {
                SetValue(ShowMaxButtonProperty, value);
            }
        }
        #endregion

        #region 系统路由事件

        #region 命令定义...

        /// <summary> 键盘Esc系统路由关闭Command™ </summary>
        public static RoutedCommand SysCloseCommand;

        /// <summary> 键盘F1系统帮助Command™ </summary>
        public static RoutedCommand SysUpdateCommand;

        /// <summary> 系统最小化命令路由™ </summary>
        public static RoutedCommand SysMinCommand;

        /// <summary> 系统恢复命令路由™ </summary>
        public static RoutedCommand SysResCommand;

        /// <summary> 系统最大化命令路由™ </summary>
        public static RoutedCommand SysMaxCommand;

        /// <summary> 打印机菜单Command™ </summary>
        public static RoutedCommand PrinterDialogOpenCommand;

        /// <summary> 消息菜单栏Command™ </summary>
        public static RoutedCommand MessageTitleDialogOpenCommand;


        #endregion

        #region 识别键盘执行系统关闭窗口功能...


        /// <summary>
        /// Always true, so the close button and any input bound to SysCloseCommand stay enabled.
        /// </summary>
        private void SysCloseCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SysCloseCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through DoClose so a subclass can confirm or veto closing; the base version
            // just calls Close.
            DoClose();
        }
        
        // 虚关闭函数（给最终的功能窗口实现）...
        public virtual void DoClose()
        {
            Close();
        }

        #endregion

        #region 键盘→更新...


        private void SysUpdateCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SysUpdateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // m_UpdateMenu comes from the template, so this throws if the command fires before
            // OnApplyTemplate or if the template has no "Updatemenu".
            m_UpdateMenu.IsOpen = true;
            m_UpdateMenu.Visibility = Visibility.Visible;
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            
               
        }


        #endregion
        #region 系统菜单按钮最小化...


        private void SysMinCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SysMinCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Minimizing does not call UpdateSystemCommandButton, so the maximize and restore
            // buttons keep the state they had before.
            WindowState = System.Windows.WindowState.Minimized;
        }

        #endregion

        #region 系统菜单按钮恢复大小...

        private void SysResCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Virtual; an override should keep the UpdateSystemCommandButton call, or the template can
        /// show the maximize and restore buttons in the wrong state.
        /// </summary>
        protected virtual void SysResCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Normal;
            UpdateSystemCommandButton();
        }

        #endregion

        #region 系统菜单按钮最大化...

        private void SysMaxCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Same contract as SysResCommandExecute: change WindowState, then refresh the maximize and
        /// restore buttons.
        /// </summary>
        protected virtual void SysMaxCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Maximized;
            UpdateSystemCommandButton();

        }

        #endregion

         

        #region 键盘→打印机设置...


        private void PrinterDialogOpenCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Forwards to DoOpenPrinterMessageDialog, which is empty here, so the command has an
        /// effect only when a subclass overrides it.
        /// </summary>
        private void PrinterDialogOpenCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DoOpenPrinterMessageDialog();
        }

        public virtual void DoOpenPrinterMessageDialog()
        {
        }


        #endregion


        #region 键盘→消息提醒...

        private void MessageTitleDialogOpenCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Forwards to DoOpenMessageTitleDialog, which is empty here; subclasses supply the dialog.
        /// </summary>
        private void MessageTitleDialogOpenCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DoOpenMessageTitleDialog();
        }

        public virtual void DoOpenMessageTitleDialog()
        {
        }
        #endregion
        #endregion

        #region 重写OnSourceInitialized, 去掉系统标题栏

        /// <summary>
        /// The base call raises SourceInitialized, so the message hook is installed before the
        /// style changes. Clearing WS_CAPTION and WS_THICKFRAME leaves only the template's chrome
        /// and no native resize border. Example: a style of 0x00CF0000 becomes 0x000B0000.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            const int GWL_STYLE = -16;
            const int WS_CAPTION = 0x00C00000;
            const int WS_THICKFRAME = 0x00040000;
            WindowInteropHelper wndHelper = new WindowInteropHelper(this);
            int style = Win32Interop.GetWindowLong(wndHelper.Handle, GWL_STYLE);
            // 去掉系统标题栏以及可调整大小的边框...
            style &= ~WS_CAPTION;
            style &= ~WS_THICKFRAME;
            Win32Interop.SetWindowLong(wndHelper.Handle, GWL_STYLE, style);
        }

        #endregion

        #region windows窗体阴影效果...

        /// <summary>
        /// Sets DWM attribute 2 to the value 2, passing 4 as the byte size of the int. It then
        /// extends the DWM frame into the client area by nValue on each of the four edges.
        /// </summary>
        private void InitWindowShadow(int nValue)
        {
            WindowInteropHelper wndHelper = new WindowInteropHelper(this);
            int val = 2;
            Win32Interop.DwmSetWindowAttribute(wndHelper.Handle, 2, ref val, 4);
            Win32Interop.Margins margins = new Win32Interop.Margins
            {
                bottomHeight = nValue,
                leftWidth = nValue,
                rightWidth = nValue,
                topHeight = nValue,
            };
            Win32Interop.DwmExtendFrameIntoClientArea(wndHelper.Handle, ref margins);
        }
        
        #endregion

        //生命周期方法，在控件引用时调用
        public override void OnApplyTemplate()
        {
            // Raises an event signaling that a new control template has been applied...
            base.OnApplyTemplate();

            // Each part is fetched by name and cast with as. Every part except Updatemenu is
            // dereferenced below, so the template must contain all of them with these exact types,
            // or a NullReferenceException is thrown.
            m_ImageIcon = GetTemplateChild("iConImage") as System.Windows.Controls.Image;
            m_ImageIcon.MouseLeftButtonDown += new MouseButtonEventHandler(ImageIcon_MouseLeftButtonDown);
            m_TitleTextArea = GetTemplateChild("TitleTextArea") as Border;
            m_TitleTextArea.MouseLeftButtonDown +=new MouseButtonEventHandler(TitleTextArea_MouseLeftButtonDown);
            m_MaximizeButton = GetTemplateChild("SystemMaxButton") as Button;
            m_MinimizeButton = GetTemplateChild("SystemMinButton") as Button;
            m_RestoreButton = GetTemplateChild("SystemResButton") as Button;
            m_CloseButton = GetTemplateChild("SystemCloseButton") as Button;
            // PreviewMouseDown tunnels, so these handlers run before a button marks the click
            // handled. They fire for any mouse button, not only the left one.
            m_CloseButton.PreviewMouseDown += new MouseButtonEventHandler(m_CloseButton_MouseLeftButtonDown);
            m_UpdateMenu=GetTemplateChild("Updatemenu") as ContextMenu;
            m_MenuButton = GetTemplateChild("cmd") as Button;
            m_MenuButton.PreviewMouseDown += new MouseButtonEventHandler(MenuButton_MouseLeftButtonDown);
            m_PasswordMenuItem= GetTemplateChild("SystemUpDate_Name") as MenuItem;
            m_PasswordMenuItem.PreviewMouseDown += new MouseButtonEventHandler(PasswordMenuItem_MouseLeftButtonDown);
            m_HelpMenuItem = GetTemplateChild("Systemhelp_Name") as MenuItem;
            m_HelpMenuItem.PreviewMouseDown += new MouseButtonEventHandler(HelpMenuItem_MouseLeftButtonDown);
           
          
            // Non-focusable chrome keeps keyboard focus in the window content when a system button
            // or menu item is clicked.
            m_PasswordMenuItem.Focusable  = false;
            m_HelpMenuItem.Focusable   = false;
            m_MaximizeButton.Focusable = false;
            m_MinimizeButton.Focusable = false;
            m_RestoreButton.Focusable = false;
            m_CloseButton.Focusable = false;
            // Sets the initial maximize and restore visibility now that the button fields are set;
            // earlier calls found them null and did nothing.
            UpdateSystemCommandButton();
        }
        private void m_CloseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        //修改密码
        private void PasswordMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shown modelessly with no Owner, so the form does not minimize or close together with
            // this window.
            new FormPersonPMse().Show();
        }
        //更换皮肤-App.config
        internal void settingApp_write(string val)//标签名 值
        {
            //获取配置文件
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            //修改appSettings中配置   
            config.AppSettings.Settings["imageSSA"].Value = val;
            //保存配置文件
            config.Save(ConfigurationSaveMode.Modified);
            //强制重新载入配置文件
            ConfigurationManager.RefreshSection("appSettings");
        }
        public static void Popup(string str)
        {
        }
        private void MenuButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        { 
        }
        //私人定制图片选择
        private void help_HF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) 
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Title = "请选择要保存的图片";
            fileDialog.Filter = "图片格式|*.BMP;*.JPG;*.GIF;*.PNG";

            // Returns only when the dialog result is exactly false, which is the cancel case.
            if (fileDialog.ShowDialog() == false) return;

            String oldFilePath = fileDialog.FileName;

            try
            {
                //文件名
                String newFileName = fileDialog.SafeFileName;
            
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(oldFilePath, UriKind.Absolute);//绝对路径
                bitmap.EndInit();
                // The output is JPEG whatever the source format, so a picked .png name ends up
                // holding JPEG data.
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                //文件路径
                String newFilepath = AppDomain.CurrentDomain.BaseDirectory + @"Image\" + newFileName;
                // If a file with that name already exists, it is kept as is, and only the setting
                // is updated to point at it.
                if (!File.Exists(newFilepath))
                {
                    using (FileStream stream = new FileStream(newFilepath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        encoder.Save(stream);
                    }
                    settingApp_write(newFileName);
                }
                settingApp_write(newFileName);
                ConfirmDialog confirmDialog = new ConfirmDialog("温馨提示", "重启客户端生效")
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };

                confirmDialog.ShowDialog();
                if (confirmDialog.Result == Telratix.UI.Dialog.CustomResult.OK)
                {
                    System.Windows.Application.Current.Shutdown();//必须关闭所有窗口，内存占用解决
                    Close();
                    Process.Start("Telratix.exe");
                   
                }
            }
            catch (Exception ex)
            {
                // Any failure in decoding, saving or writing the config is reported in a message
                // box, and the confirmation and restart are skipped.
                System.Windows.MessageBox.Show(ex.Message);
            }
             
        }
        //帮忙-打开电子文档
        private void HelpMenuItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
               
                // Resolved against the executable's folder, not the current working directory,
                // which differs when launched by shortcut or another process.
                string helpFilePath = AppDomain.CurrentDomain.BaseDirectory + "帮助文档.chm";
                // Opening a document path starts its associated viewer; a missing file or missing
                // association throws into the catch.
                Process.Start(helpFilePath);
            }
            catch (Exception ex)
            {
                
                System.Windows.MessageBox.Show(ex.Message);
            }
        } 
        private void Systemhelp_BBS_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Process help_bbs = new Process();
            help_bbs.StartInfo.FileName = "http://bbs.example/luntan/upload/forum.php";
            // The file name is a web address, which the shell hands to the default browser; there
            // is no try block here, so a failure escapes the handler.
            help_bbs.Start();
        } 
         

        #region 图标双击关闭...

        /// <summary>
        /// A double-click calls Close directly and bypasses the virtual DoClose used by the close
        /// command.
        /// </summary>
        private void ImageIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // 双击关闭窗口...
                Close();
            }
        }

        #endregion

        #region 显示最大化/恢复窗口大小按钮...

        /// <summary>
        /// The null check covers calls made before OnApplyTemplate. In the Minimized state neither
        /// branch runs, so the buttons keep their last visibility.
        /// </summary>
        private void UpdateSystemCommandButton()
        {
            if ((m_MaximizeButton != null) && (m_RestoreButton != null))
            {
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    m_RestoreButton.Visibility = Visibility.Visible;
                    m_MaximizeButton.Visibility = Visibility.Collapsed;
                }
                else if (WindowState == System.Windows.WindowState.Normal)
                {
                    m_RestoreButton.Visibility = Visibility.Collapsed;
                    m_MaximizeButton.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion

        #region 标题栏区域鼠标按下后实现窗口拖动...

        /// <summary>
        /// A single press starts DragMove, which blocks until the mouse is released. The second
        /// press of a double-click arrives with ClickCount 2 and toggles between Normal and
        /// Maximized. Only ResizeMode gates the toggle; DoubleClickMaximize is not read here.
        /// </summary>
        private void TitleTextArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // 标题栏双击最大化有效...
                if (ResizeMode == ResizeMode.CanMinimize || ResizeMode == ResizeMode.NoResize) return;
                // 双击最大化/恢复窗口大小...
                if (WindowState == System.Windows.WindowState.Normal)
                {
                    WindowState = System.Windows.WindowState.Maximized;
                }
                else if (WindowState == System.Windows.WindowState.Maximized)
                {
                    WindowState = System.Windows.WindowState.Normal;
                }

                UpdateSystemCommandButton();
            }
            else
            {
                // 鼠标左键拖动标题栏实现窗口拖动...
                DragMove();
            }
        }

        #endregion
    }
}
