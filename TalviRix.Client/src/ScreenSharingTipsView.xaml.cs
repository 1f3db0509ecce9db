/*
 * Code-behind for the screen-sharing tips window; it only loads its XAML, and the behaviour lives
 * in ScreenSharingTipsViewModel.
 */
using TalviRix.Client.Accessors;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using RENRILIO.Widgets;
using ManageLiteAV;
using NLog;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Caliburn.Micro;

namespace TalviRix.Client
{
    /// <summary>
    /// ScreenSharingTipsView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenSharingTipsView : Window
    {
        public ScreenSharingTipsView()
        {
            InitializeComponent();
        }
    }
}
