/*
 * A UserControl for the hotspot material view; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client.Views.HotspotMaterial
{
    /// <summary>
    /// 热点素材管理界面。
    /// </summary>
    public partial class Manage : UserControl
    {
        public Manage()
        {
            InitializeComponent();
        }
    }
}
