/*
 * Window whose code-behind loads its XAML and exposes the native Handle of its push_stream_handle
 * element to callers.
 */
using TalviRix.Client.ViewModels;
using System;
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// 活动指挥中心主界面。
    /// </summary>
    public partial class DirectorCenterView : Window
    {
        public DirectorCenterView()
        {
            InitializeComponent();
        }

        public IntPtr PushStreamHandle => push_stream_handle.Handle;
    }
}
