using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// Interaction logic for DirectorSettingView.xaml
    /// </summary>
    public partial class DirectorSettingView : Window
    {
        /// <summary>
        /// Window hosting the director settings. Its actions bind to the view model by control
        /// name.
        /// </summary>
        public DirectorSettingView()
        {
            InitializeComponent();
        }
    }
}
