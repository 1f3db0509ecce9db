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
            var scs = Screen.AllScreens;
            if (scs.Length > 1)//有其他显示器才做动作
            {
                //获取窗体
                var hw = Win32Helper.FindWindow(null, nameof(LiveChatBoxExpansionView));
                //获取副屏
                var sc = scs.Last();
                var x = sc.WorkingArea.Left;
                var y = sc.WorkingArea.Bottom - Convert.ToInt32(this.Height);
                var w = 500;
                var h = 450;
                Win32Helper.MoveWindow(hw, x, y, w, h, true);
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
