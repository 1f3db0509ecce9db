/*
 * Moves this window to the last monitor Screen.AllScreens reports, at that screen's working-area
 * left edge with a fixed 500 by 450 size, then shows it above other windows. The hide method
 * reverses both visibility and top-most. The native handle is looked up with the class name as the
 * search text.
 */
using ELab.Widgets;
using System.Windows;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TalviRix.Client.Views.Director
{
    public partial class LiveChatBoxExpansionView
    {
        public LiveChatBoxExpansionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 最小化到直播间评论展示区
        /// </summary>
        public void MaxmizeInLastMonitor()
        {
            var screens = Screen.AllScreens;
            if (screens.Length > 1)//有其他显示器才做动作
            {
                //获取窗体
                var hwnd = Win32Helper.FindWindow(null, nameof(LiveChatBoxExpansionView));
                //获取副屏
                var screen = screens.Last();
                var x = screen.WorkingArea.Left;
                // The y value uses the window's current Height, not the 450 passed below. Example:
                // a working-area bottom of 1040 and a Height of 450 give y = 590.
                var y = screen.WorkingArea.Bottom - Convert.ToInt32(this.Height);
                var w = 500;
                var h = 450;
                Win32Helper.MoveWindow(hwnd, x, y, w, h, true);
                Visibility = Visibility.Visible;
                Topmost = true;
            }
        }

        public void ScreenHiddenWindow()
        {
            Visibility = Visibility.Hidden;
            Topmost = false;
        }
    }
}
