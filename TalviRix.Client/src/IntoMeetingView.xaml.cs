using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// Interaction logic for IntoMeetingView.xaml
    /// </summary>
    public partial class IntoMeetingView : Window
    {
        /// <summary>
        /// Window for entering a meeting.
        /// </summary>
        public IntoMeetingView()
        {
            this.InitializeComponent();
        }

    }
}
