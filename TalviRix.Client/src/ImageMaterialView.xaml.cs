/*
 * Code-behind for the image material view; its constructor only builds the XAML-defined content
 * through InitializeComponent.
 */
using TalviRix.Client.Models;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// ImageMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageMaterialView : UserControl
    {
        public ImageMaterialView()
        {
            InitializeComponent();
            
        }
    }
}
