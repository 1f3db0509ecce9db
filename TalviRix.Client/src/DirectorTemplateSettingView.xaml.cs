using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// Interaction logic for DirectorTemplateSettingView.xaml
    /// </summary>
    public partial class DirectorTemplateSettingView : Window
    {
        /// <summary>
        /// Window for choosing the template background image. Its actions bind to the view model by
        /// control name.
        /// </summary>
        public DirectorTemplateSettingView()
        {
            InitializeComponent();
        }
    }
}
