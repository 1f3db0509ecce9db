using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// Interaction logic for CreateMeetingView.xaml
    /// </summary>
    public partial class CreateMeetingView : Window
    {
		/// <summary>
		/// Window for creating a meeting.
		/// </summary>
		public CreateMeetingView()
		{
			this.InitializeComponent();
		}

	}
}
