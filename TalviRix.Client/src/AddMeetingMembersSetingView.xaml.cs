using TalviRix.Framework;
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// AddMeetingMembersSetingView.xaml 的交互逻辑
    /// </summary>
    public partial class AddMeetingMembersSetingView : Window
    {
        public AddMeetingMembersSetingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The role list is filled on Loaded from the application's shared data, not bound in XAML.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _meetRole.ItemsSource = ApplicationManager.GetInstance().Data.MeetRole_TYPE_LIST;
        }

        /// <summary>
        /// The model's Submit reads the role ComboBox and the phone TextBox themselves.
        /// </summary>
        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            await ((AddMeetingMembersSetingViewModel)DataContext).Submit(_meetRole, _meetName);
        }
    }
}
