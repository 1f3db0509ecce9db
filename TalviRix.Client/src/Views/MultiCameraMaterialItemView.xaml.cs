using System.Windows.Controls;

namespace TalviRix.Client.Views
{
    /// <summary>
    /// MultiCameraMaterialItemView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiCameraMaterialItemView : UserControl
    {
        /// <summary>
        /// One tile of the combination material; the XAML binds its view model's members.
        /// </summary>
        public MultiCameraMaterialItemView()
        {
            InitializeComponent();
        }
    }
}
