/*
 * Code-behind for the multi-camera material view, whose constructor only calls InitializeComponent
 * to build the control from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ELab.Widgets;
using Caliburn.Micro;
using TalviRix.Client.Models;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// MultiCameraMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiCameraMaterialView : UserControl
    {
        public MultiCameraMaterialView()
        {
            InitializeComponent();
        }
    }
}
