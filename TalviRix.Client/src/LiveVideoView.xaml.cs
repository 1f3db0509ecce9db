/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace TalviRix.Client
{
    public partial class LiveVideoView : UserControl
    {
        public LiveVideoView()
        {
            InitializeComponent();
        }
    }
}
