/*
 * Shows a web page inside a hosted Windows Forms WebBrowser. It navigates to OnlineContent, falls
 * back to OfflineContent when the browser ends on an error page, and shows a spinner storyboard
 * while loading. OnApplyTemplate finds the named template parts, hooks the browser's Navigated
 * event and calls ResetContent, which picks a source and either navigates or hides the control;
 * nothing navigates before the template is applied. WebBrowserFrame_Navigated sets ShowWebControl
 * on success or re-enters ResetContent on the first failure. The hosted window is hidden at once
 * when visibility, size or position changes, and is put back only by a 200 ms DispatcherTimer tick
 * that finds ShowWebControl still true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telratix.Repast.CommonUI;

namespace Telratix.Repast.CommonUI
{
    /// <summary>
    /// All parts except the grid itself are looked up through PART_WebBrowserGrid: the storyboard
    /// as one of its resources, the rest by name, so the template must nest them inside that grid.
    /// </summary>
    [TemplatePart(Name="PART_WebBrowserGrid", Type=typeof(Grid))]
    [TemplatePart(Name="PART_FormsHost", Type=typeof(WindowsFormsHost))]
    [TemplatePart(Name="PART_FormsHostBorder", Type=typeof(Border))]
    [TemplatePart(Name = "PART_WebBrowser", Type = typeof(System.Windows.Forms.WebBrowser))]
    [TemplatePart(Name="PART_WebStoryboard", Type=typeof(Storyboard))]
        [TemplatePart(Name="PART_BackgroundRectangle", Type=typeof(Rectangle))]
        [TemplatePart(Name="PART_SpinnerImage", Type=typeof(Image))]
    public class WebContentFrame : Control, IDisposable
    {

        #region Dependency Properties

        /// <summary>
        /// Read only in InitializeWebBrowser during template application, so setting it later does
        /// not resize the control.
        /// </summary>
        public static DependencyProperty ScaleDPISettingProperty =
            DependencyProperty.Register("ScaleDPISetting", typeof(bool), typeof(WebContentFrame));

        public bool ScaleDPISetting
        {
            get { return (bool)GetValue(ScaleDPISettingProperty); }
            set { SetValue(ScaleDPISettingProperty, value); }
        }

        /// <summary>
        /// Width and height of the corner ellipses of the rounded window region cut for the browser
        /// host. It must be above 0 when the template is applied for the rounding handler to be
        /// attached.
        /// </summary>
        public static DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(int), typeof(WebContentFrame));

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        /// <summary>
        /// Gets or sets the online URI to display.
        /// </summary>
        /// <value>
        /// The online content.
        /// </value>
        public static DependencyProperty OnlineContentProperty =
            DependencyProperty.Register("OnlineContent", typeof(string), typeof(WebContentFrame));

        /// <summary>
        /// Absolute URI navigated to while EnableOnline is set and no navigation has failed. No
        /// change callback is registered, so a new value takes effect only at the next
        /// ResetContent.
        /// </summary>
        public string OnlineContent
        {
            get { return (string)GetValue(OnlineContentProperty); }
            set { SetValue(OnlineContentProperty, value); }
        }
        /// <summary>
        /// Gets or sets the offline content to display.
        /// </summary>
        /// <value>
        /// The offline content.
        /// </value>
        public static DependencyProperty OfflineContentProperty =
            DependencyProperty.Register("OfflineContent", typeof(string), typeof(WebContentFrame));

        /// <summary>
        /// Fallback URI tried after OnlineContent ends on an error page. Like OnlineContent, it is
        /// read only by ResetContent.
        /// </summary>
        public string OfflineContent
        {
            get { return (string)GetValue(OfflineContentProperty); }
            set { SetValue(OfflineContentProperty, value); }
        }

        /// <summary>
        /// Copied into the storyboard by StartAnimation. It is Forever while animations are on and
        /// zero once EnableAnimations has been switched off.
        /// </summary>
        private RepeatBehavior _AnimationsEnabledRepeat = RepeatBehavior.Forever;

        public RepeatBehavior AnimationsEnabledRepeat
        {
            get { return _AnimationsEnabledRepeat; }
            set { _AnimationsEnabledRepeat = value; }
        }

        public static DependencyProperty EnableAnimationsProperty =
            DependencyProperty.Register("EnableAnimations", typeof(bool), typeof(WebContentFrame), new PropertyMetadata(OnEnableAnimationsChanged));
        /// <summary>
        /// Gets or sets a value indicating whether the loading animation should be shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable animations]; otherwise, <c>false</c>.
        /// </value>
        /// 
        private static void OnEnableAnimationsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WebContentFrame wcf = (WebContentFrame)obj;

            // SpinnerImage is set only when the template is applied, so before that a change is
            // only stored and later read by ResetContent and WebGrid_Loaded.
            if (wcf.SpinnerImage != null)
            {
                if ((bool)e.NewValue == false)
                {
                    wcf.StopAnimation();
                    wcf.ShowSpinner(false);
                    wcf.AnimationsEnabledRepeat = new RepeatBehavior(0);
                }
                else
                {
                    // Turning animations on shows the spinner but does not start the storyboard;
                    // that waits for the next ResetContent or for the grid's first Loaded.
                    wcf.AnimationsEnabledRepeat = RepeatBehavior.Forever;
                    wcf.ShowSpinner(true);
                }
            }
        }

        public bool EnableAnimations
        {
            get { return (bool)GetValue(EnableAnimationsProperty); }
            set { SetValue(EnableAnimationsProperty, value); }
        }

        public static DependencyProperty EnableOnlineProperty =
            DependencyProperty.Register("EnableOnline", typeof(bool), typeof(WebContentFrame), new PropertyMetadata(OnEnableOnlineChanged));



        private static void OnEnableOnlineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Re-runs source selection: turning EnableOnline off hides the control, and turning it
            // on navigates to OnlineContent or OfflineContent.
            if (e.OldValue != e.NewValue)
            {
                ((WebContentFrame)obj).ResetContent();
            }
        }

        public bool EnableOnline
        {
            get { return (bool)GetValue(EnableOnlineProperty); }
            set { SetValue(EnableOnlineProperty, value); }
        }


        private bool _ShowScrollbars = false;

        public bool ShowScrollbars
        {
            get { return _ShowScrollbars; }
            set
            {
                _ShowScrollbars = value;
                // Before the template is applied there is no browser yet; InitializeWebBrowser
                // copies the stored value across then.
                if (WebBrowserFrame != null)
                {
                    WebBrowserFrame.ScrollBarsEnabled = _ShowScrollbars;
                }
            }
        }

        /// <summary>
        /// Set to true only by a successful navigation, and to false by ResetContent and
        /// OnApplyTemplate. It decides whether the hosted browser may be shown at all.
        /// </summary>
        public static DependencyProperty ShowWebControlProperty =
            DependencyProperty.Register("ShowWebControl", typeof(bool), typeof(WebContentFrame), new PropertyMetadata(OnShowWebControlChanged));


        private static void OnShowWebControlChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WebContentFrame wcf = (WebContentFrame)obj;
            // This checks the control's own Visibility, which ResetContent sets before navigating.
            // Changes of IsVisible that come from ancestors reach WebContentFrame_IsVisibleChanged
            // instead.
            if ((bool)e.NewValue == true && wcf.Visibility == System.Windows.Visibility.Visible)
            {
                wcf.ShowWindowsFormsHost();
            }
            else
            {
                wcf.HideWindowsFormsHost();
            }

        }
        private bool ShowWebControl
        {
            get { return (bool)GetValue(ShowWebControlProperty); }
            set { SetValue(ShowWebControlProperty, value); }
        }

        #endregion

        static WebContentFrame()
        {
            // Points the control at its theme style, which supplies the template holding the named
            // parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WebContentFrame), new FrameworkPropertyMetadata(typeof(WebContentFrame)));
        }

        public WebContentFrame()
        {
            // A local default. Markup or code may still overwrite it before the template is
            // applied, which is when it is read.
            ScaleDPISetting = false;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(WebContentFrame_IsVisibleChanged);
            this.LayoutUpdated += new EventHandler(WebContentFrame_LayoutUpdated);
            // One timer serves every reshow request. ShowWindowsFormsHost restarts it, so requests
            // that come less than 200 ms apart produce a single tick.
            _RepaintTimer = new DispatcherTimer();
            _RepaintTimer.Tick += new EventHandler(_RepaintTimer_Tick);
        }

        #region Private Variables


        /// <summary>
        /// Makes the next ResetContent choose OfflineContent. Cleared on a successful navigation,
        /// when OfflineContent fails as well, or when the content is hidden.
        /// </summary>
        private bool _NavigationFailed = false;
        private System.Windows.Forms.WebBrowser _WebBrowser;

        #endregion

        #region Properties

        private System.Windows.Forms.WebBrowser WebBrowserFrame
        {
            get { return _WebBrowser; }
            set { _WebBrowser = value; }
        }

        private Grid _WebGrid;

        private Grid WebGrid
        {
            get { return _WebGrid; }
            set { _WebGrid = value; }
        }

        private WindowsFormsHost _WebWindowsFormsHost;

        private WindowsFormsHost WebWindowsFormsHost
        {
            get { return _WebWindowsFormsHost; }
            set { _WebWindowsFormsHost = value; }
        }

        private Border _WebWindowsFormsHostBorder;

        private Border WebWindowsFormsHostBorder
        {
            get { return _WebWindowsFormsHostBorder; }
            set { _WebWindowsFormsHostBorder = value; }
        }

        private Storyboard _WebStoryboard;

        private Storyboard WebStoryboard
        {
            get { return _WebStoryboard; }
            set { _WebStoryboard = value; }
        }

        private Rectangle _BackgroundRectangle;

        private Rectangle BackgroundRectangle
        {
            get { return _BackgroundRectangle; }
            set { _BackgroundRectangle = value; }
        }

        private Image _SpinnerImage;

        private Image SpinnerImage
        {
            get { return _SpinnerImage; }
            set { _SpinnerImage = value; }
        }

        private double _FrameBorderThickNess;

        public double FrameBorderThickNess
        {
            get { return _FrameBorderThickNess; }
            set { _FrameBorderThickNess = value; }
        }

        private Brush _FrameBorderBrush;

        public Brush FrameBorderBrush
        {
            get { return _FrameBorderBrush; }
            set { _FrameBorderBrush = value; }
        }

        private System.Windows.CornerRadius _FrameBorderCornerRadius;

        public System.Windows.CornerRadius FrameBorderCornerRadius
        {
            get { return _FrameBorderCornerRadius; }
            set { _FrameBorderCornerRadius = value; }
        }

        private double _FrameBorderOpacity;

        public double FrameBorderOpacity
        {
            get { return _FrameBorderOpacity; }
            set { _FrameBorderOpacity = value; }
        }

        #endregion
        /// <summary>
        /// Border size and window-relative position at the last reshow; LayoutUpdated compares
        /// against them to detect moves and resizes.
        /// </summary>
        private Size _LastRenderSize;
        private Point _LastRenderPoint;
        private DispatcherTimer _RepaintTimer;
        #region Editor Methods
        private void WebContentFrame_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated is raised for any layout pass on the dispatcher. Comparing size and
            // offset lets the handler react only when this frame itself moved or resized.
            if (ShowWebControl && this.IsVisible && WebWindowsFormsHostBorder != null)
            {
                Point renderPoint = GetWebClientRenderPoint();
                if (WebWindowsFormsHostBorder.RenderSize != _LastRenderSize || renderPoint != _LastRenderPoint)
                {
                    // The host is hidden and detached at once and shown again only after 200 ms
                    // with no further change. For example, a window drag that yields a new offset
                    // every 50 ms keeps it hidden until the drag stops.
                    HideWindowsFormsHost();
                    ShowSpinner(false);
                    _LastRenderSize = WebWindowsFormsHostBorder.RenderSize;
                    _LastRenderPoint = renderPoint;
                    ShowWindowsFormsHost();
                }
            }
        }

        private Point GetWebClientRenderPoint()
        {
            // Both points are screen coordinates, so their difference is the border's offset
            // inside the main window. For example, a border at (520, 340) in a window at (500,
            // 300) gives (20, 40).
            Point p = new Point(0,0);
            Point ctrl = WebWindowsFormsHostBorder.PointToScreen(p);
            Point win = Application.Current.MainWindow.PointToScreen(p);
            return new Point(ctrl.X - win.X, ctrl.Y - win.Y);
        }
        private void WebContentFrame_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible schedules a reshow only after a successful navigation; becoming
            // invisible hides and detaches the host at once.
            if ((bool)e.NewValue == true && ShowWebControl)
            {
                ShowWindowsFormsHost();
            }
            else
            {
                HideWindowsFormsHost();
            }
        }     
        ~WebContentFrame() {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the browser; to be called on the UI thread. The finalizer runs on its own
        /// thread, where the browser must not be touched, so it disposes nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if(disposing && WebBrowserFrame!=null)
            WebBrowserFrame.Dispose();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            WebGrid = this.GetTemplateChild("PART_WebBrowserGrid") as Grid;

            if (WebGrid != null)
            {
                WebGrid.Loaded += new RoutedEventHandler(WebGrid_Loaded);
                // FindResource throws when no resource has this key, so a template that has the
                // grid must also define the storyboard. The other parts are named elements in the
                // grid's namescope.
                WebStoryboard = WebGrid.FindResource("PART_WebStoryboard") as Storyboard;
                BackgroundRectangle = WebGrid.FindName("PART_BackgroundRectangle") as Rectangle;
                SpinnerImage = WebGrid.FindName("PART_SpinnerImage") as Image;

                WebWindowsFormsHost = WebGrid.FindName("PART_FormsHost") as WindowsFormsHost;
                WebWindowsFormsHostBorder = WebGrid.FindName("PART_FormsHostBorder") as Border ;

                // InitializeWebBrowser needs the host found just above. Setting ShowWebControl to
                // false keeps the host hidden until the first successful Navigated.
                InitializeWebBrowser();
                ShowWebControl = false;
            }
            // Runs even without the grid, but does nothing unless a browser was found.
            ResetContent();
        }

        private void WebGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching itself limits this to the first Loaded. Later starts come from
            // ResetContent, which begins the storyboard only once the grid IsLoaded.
            WebGrid.Loaded -= new RoutedEventHandler(WebGrid_Loaded);
            if (EnableAnimations)
            {
                AnimationsEnabledRepeat = RepeatBehavior.Forever;
                StartAnimation();
            }
        }

        private void WebBrowserFrame_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            // The navigation counts as failed when the host is ieframe.dll or the scheme is not
            // http, https or file. For example, about:blank counts as a failure. A failed online
            // navigation goes back through ResetContent, which then picks OfflineContent; when
            // OfflineContent fails as well, loading ends there and the spinner is hidden.
            if (WebBrowserFrame.Document.Url.Host.Equals("ieframe.dll") || (!WebBrowserFrame.Document.Url.AbsoluteUri.StartsWith("http") && !WebBrowserFrame.Document.Url.AbsoluteUri.StartsWith("file")))
            {//Control Navigated to an error page. Happens when a webpage is not present.
                _NavigationFailed = !_NavigationFailed;
                if (_NavigationFailed)
                {
                    ResetContent();
                }
                else
                {
                    ShowSpinner(false);
                }
            }
            else
            {
                _NavigationFailed = false;
                // Raises OnShowWebControlChanged, which schedules the host to appear when the
                // control is Visible.
                ShowWebControl = true;
            }

            // The spinner keeps running through a fallback and stops on success or when the
            // fallback fails too.
            if (!_NavigationFailed)
            {
                StopAnimation();
            }
        }
        #endregion
        #region Public Methods

        public void ResetContent()
        {
            if (WebBrowserFrame != null)
            {
                ShowWebControl = false;
                // With EnableOnline true and no failure this picks OnlineContent, and after a
                // failure OfflineContent. With EnableOnline false the control is hidden whatever
                // either URI holds.
                string sourceURI = EnableOnline && !_NavigationFailed ? OnlineContent : OfflineContent;
                if (!EnableOnline || String.IsNullOrEmpty(sourceURI))
                {
                    // Clearing the flag makes the next ResetContent start again from
                    // OnlineContent.
                    _NavigationFailed = false;
                    this.Visibility = System.Windows.Visibility.Hidden; 
                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Visible; 
                    // The spinner follows EnableAnimations. The storyboard starts here only if the
                    // grid is already loaded; otherwise WebGrid_Loaded starts it.
                    ShowSpinner(EnableAnimations);
                    if (WebGrid != null && WebGrid.IsLoaded && EnableAnimations)
                    {
                        StartAnimation();
                    }
                    // new Uri throws UriFormatException for a relative or malformed string, so
                    // both content properties need absolute URIs. Navigated fires later and
                    // decides between success and fallback.
                    WebBrowserFrame.Navigate(new Uri(sourceURI));
                    
                }
            }
        }
        #endregion

        #region Private Methods

        private void InitializeWebBrowser()
        {
            if (WebWindowsFormsHost != null)
            {//Hook into events of control
                // The browser is the host's child from the template and is not created here. If
                // that child is not a WebBrowser, nothing is hooked and ResetContent does nothing.
                WebBrowserFrame = WebWindowsFormsHost.Child as System.Windows.Forms.WebBrowser;
                if (ScaleDPISetting)
                {
                    // M11 is the horizontal device scale; at 1.5 (144 DPI) a 300 by 200 control
                    // becomes 200 by 133.3. An unset Width or Height is NaN and stays NaN.
                    double scale = PresentationSource.FromVisual(WebWindowsFormsHost).CompositionTarget.TransformToDevice.M11;
                    this.Height /= scale;
                    this.Width /= scale;
                }
                if (WebBrowserFrame != null)
                {
                    WebBrowserFrame.ScriptErrorsSuppressed = true;
                    WebBrowserFrame.AllowWebBrowserDrop = false;
                    WebBrowserFrame.ScrollBarsEnabled = ShowScrollbars;
                    WebBrowserFrame.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(WebBrowserFrame_Navigated);
                    // Checked only once, so raising CornerRadius from 0 afterwards never attaches
                    // the rounding handler.
                    if (CornerRadius > 0)
                    {
                        WebBrowserFrame.ClientSizeChanged += new EventHandler(WebBrowserFrame_ClientSizeChanged);
                    }
                }
            }
        }

        private void WebBrowserFrame_ClientSizeChanged(object sender, EventArgs e)
        {
            // A zero-height client area is skipped, which leaves the previous region in place.
            if (WebBrowserFrame.ClientRectangle.Height != 0)
            {
                int hostHandle = 0;

                int region;
                System.Drawing.Rectangle rec;

                rec = WebBrowserFrame.ClientRectangle;
                // The client rectangle starts at 0,0. A 400 by 300 browser with CornerRadius 10
                // gets the region (0,0)-(400,300) with 10 by 10 corner ellipses, built anew on
                // each size change.
                region = CreateRoundRectRgn(rec.Left, rec.Top, rec.Right, rec.Bottom, CornerRadius, CornerRadius);
                hostHandle = WebWindowsFormsHost.Handle.ToInt32();
                if (hostHandle != 0 && region != 0)
                {
                    // The region is applied to the host's window, and a bRedraw of 1 repaints it
                    // at once.
                    SetWindowRgn(hostHandle, region, 1);
                }

            }
        }
        [System.Runtime.InteropServices.DllImport("GDI32.DLL")]
        private static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int w, int h);

        [System.Runtime.InteropServices.DllImport("user32.DLL")]
        private static extern int SetWindowRgn(int hWnd, int hRgn, int bRedraw);

        /// <summary>
        /// The background rectangle and the spinner image always change together, and Collapsed
        /// hides them without keeping layout space. Missing parts are skipped.
        /// </summary>
        private void ShowSpinner(bool Show)
        {
            if (Show)
            {
                if (BackgroundRectangle != null)
                {
                    BackgroundRectangle.Visibility = System.Windows.Visibility.Visible;
                }
                if (SpinnerImage != null)
                {
                    SpinnerImage.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                if (BackgroundRectangle != null)
                {
                    BackgroundRectangle.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (SpinnerImage != null)
                {
                    SpinnerImage.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private void StartAnimation()
        {
            if (WebStoryboard != null)
            {
                WebStoryboard.RepeatBehavior = AnimationsEnabledRepeat;
                // Passing true for isControllable is what lets StopAnimation stop this run through
                // WebGrid. The repeat behaviour is set first because Begin builds the clocks from
                // the storyboard as it stands.
                WebStoryboard.Begin(WebGrid, true);
            }
        }

        private void StopAnimation()
        {
            if (WebStoryboard != null)
            {
                WebStoryboard.RepeatBehavior = new RepeatBehavior(0);
                WebStoryboard.Stop(WebGrid);
            }
        }

        private void HideWindowsFormsHost()
        {

            if (WebWindowsFormsHost != null)
            {
                // IsEnabled false also serves as the hidden marker that _RepaintTimer_Tick tests
                // before it re-enables the host.
                WebWindowsFormsHost.IsEnabled = false;
                WebWindowsFormsHost.Visibility = Visibility.Hidden;
            }

            if (WebBrowserFrame != null)
            {
                WebBrowserFrame.Visible = false;
            }

            if (WebWindowsFormsHostBorder != null)
            {
                // Detaching the host takes it out of the visual tree until the tick attaches it
                // again.
                WebWindowsFormsHostBorder.Child = null;
                WebWindowsFormsHostBorder.InvalidateVisual();
            }
        }

        private void ShowWindowsFormsHost()
        {
            // Restarting pushes the tick back, so each call made within 200 ms of the last one
            // delays the reshow again.
            _RepaintTimer.Stop();
            _RepaintTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            _RepaintTimer.Start();
        }

        private void _RepaintTimer_Tick(object sender, EventArgs e)
        {
            _RepaintTimer.Stop();
            // ShowWebControl is read at tick time, so a ResetContent in the meantime cancels the
            // reshow.
            if (ShowWebControl)
            {
                // Each step tests its own state, so a tick after a partial hide restores only what
                // is missing.
                if (WebWindowsFormsHost != null && !WebWindowsFormsHost.IsEnabled)
                {
                    WebWindowsFormsHost.IsEnabled = true;
                    WebWindowsFormsHost.Visibility = Visibility.Visible;
                }

                if (WebBrowserFrame != null && !WebBrowserFrame.Visible)
                {
                    WebBrowserFrame.Visible = true;
                }

                if (WebWindowsFormsHostBorder != null && WebWindowsFormsHostBorder.Child == null)
                {
                    WebWindowsFormsHostBorder.Child = WebWindowsFormsHost;
                    WebWindowsFormsHostBorder.InvalidateVisual();
                }
            }
        }
        #endregion

    }
}
