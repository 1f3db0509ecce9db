/*
 * Shows a small always-on-top window that the user can drag with the left mouse button, placed
 * near the top-right corner of the primary screen when it loads. At load it also hands its native
 * window handle to the TRTC cloud, so screen sharing leaves this window out of the shared picture.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalviRix.Client.Accessors;
using RENRILIO.Widgets;
using ManageLiteAV;
using NLog;

namespace TalviRix.Client
{
    /// <summary>
    /// MiniLocalVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class MiniLocalVideoView : Window
    {
        double MarginH = 188;
        double MarginW = 66;
        readonly TrtcAccessor trtcAccessor;
        public MiniLocalVideoView()
        {
            trtcAccessor =  Caliburn.Micro.IoC.Get<TrtcAccessor>();

            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

       

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Example: a 320-wide window on a 1920-wide primary screen gets Left = 1920 - 320 - 66
            // = 1534 and Top = 188.
            double x = SystemParameters.PrimaryScreenWidth - Width;
            Left = x - MarginW;
            Top = MarginH;
            Topmost = true;


            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            IntPtr hwnd = helper.Handle;
            trtcAccessor.Trtc.addExcludedShareWindow(hwnd);
        }
    }
}
