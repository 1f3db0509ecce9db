/*
 * Ties a second window to a first one so that it follows it. Connect makes the first window owned
 * by the second, aligns the second window's top-left corner with the first, and sizes it to the
 * largest 16:9 area that fits inside the first. It keeps this in step through the first window's
 * state, size and location events, and Disconnect removes the ownership and those handlers.
 * Connect requires both windows to be loaded; Disconnect does not.
 */
using System;
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// 直播窗口扩展窗口注入接口
    /// </summary>
    public class LiveStreamExpansionInject
    {
        public LiveStreamExpansionInject(Window first, Window second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// 第一个窗体
        /// </summary>
        public Window First { get; }

        /// <summary>
        /// 第二个窗体
        /// </summary>
        public Window Second { get; }

        /// <summary>
        /// 相同大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SameSize(object sender, EventArgs e)
        {
            Second.Height = First.ActualHeight;
            Second.Width = First.ActualWidth;
        }
        private void FixedInnerRatioSizeHandle(object sender, EventArgs e) => FixedInnerRatioSize();

        /// <summary>
        /// 固定内部比例
        /// 用于窗体，无标题栏无边框的情况
        /// </summary>
        private void FixedInnerRatioSize()
        {
            // 1.777777 approximates 16:9. For First at 1000x500, 500*1.777777 is about 889, less
            // than 1000, so Second becomes 889x500. At 800x600, 1066.7 exceeds 800, so Second
            // becomes 800x450.
            const double ratio = 1.777777;
            double width = First.ActualWidth;
            double height = First.ActualHeight;

            double widthAtRatio = height * ratio;
            if (width > widthAtRatio)
            {
                Second.Height = height;
                Second.Width = widthAtRatio;
            }
            else
            {
                Second.Width = width;
                Second.Height = width / ratio;
            }
        }

        /// <summary>
        /// 相同位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SameLocation(object sender, EventArgs e)
        {
            // Copies only the position; the size keeps following through FixedInnerRatioSize.
            Second.Top = First.Top;
            Second.Left = First.Left;
        }

        /// <summary>
        /// 链接
        /// </summary>
        public void Connect()
        {
            // Throws NullReferenceException when either window is missing and
            // InvalidOperationException when either is not loaded yet.
            if (First == null || Second == null) throw new NullReferenceException(nameof(LiveStreamExpansionInject) + "." + nameof(First) + " || " + nameof(LiveStreamExpansionInject) + "." + nameof(Second));
            if (!First.IsLoaded || !Second.IsLoaded) throw new InvalidOperationException("LiveStreamExpansionInject内窗体未显示。");

            // As the owned window, First stays in front of Second and minimizes with it.
            First.Owner = Second;

            // The window is restored first so that the position and size set next apply to the
            // window as shown rather than only to its restore bounds.
            Second.WindowState = WindowState.Normal;

            //直播窗口、状态栏窗口左对齐
            Second.Top = First.Top;
            Second.Left = First.Left;

            // The size is set once now and again on each state or size change of First;
            // LocationChanged only realigns the position.
            this.FixedInnerRatioSize();
            First.StateChanged += FixedInnerRatioSizeHandle;
            First.SizeChanged += FixedInnerRatioSizeHandle;
            First.LocationChanged += SameLocation;
        }

        /// <summary>
        /// 分离
        /// </summary>
        public void Disconnect()
        {
            // Rejects only null windows; removing handlers that were never attached has no effect.
            if (First == null || Second == null) throw new NullReferenceException(nameof(LiveStreamExpansionInject) + "." + nameof(First) + " || " + nameof(LiveStreamExpansionInject) + "." + nameof(Second));

            // 消除状态栏窗体作为直播状态栏窗体的持有者
            First.Owner = null;

            First.StateChanged -= FixedInnerRatioSizeHandle;
            First.SizeChanged -= FixedInnerRatioSizeHandle;
            First.LocationChanged -= SameLocation;
        }

    }
}
