/*
 * Code-behind for the video material view; its constructor only builds the XAML content through
 * InitializeComponent.
 */
using TalviRix.Client.Models;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// VideoMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoMaterialView : UserControl
    {
        public VideoMaterialView()
        {
            InitializeComponent();
        }
    }
}
