/*
 * Code-behind for the TRTC material view; it only initializes the XAML-defined components.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// TrtcMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class TrtcMaterialView : UserControl
    {
        public TrtcMaterialView()
        {
            InitializeComponent();
        }
    }
}
