/*
 * Code-behind for a broadcast window that only opens and closes three device popups through their
 * IsOpen flags. Each device button opens its popup, and picking an item or pressing a set button
 * closes it again; no device choice is stored here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// Interaction logic for LiveBroadcastView.xaml
    /// </summary>
    public partial class LiveBroadcastView : Window
    {
        public LiveBroadcastView()
        {
            InitializeComponent();
        }

        private void BtnCameraDevices_Click(object sender, RoutedEventArgs e)
        {
            PopupCameraDevices.IsOpen = true;
        }

        private void BtnMicDevices_Click(object sender, RoutedEventArgs e)
        {
            PopupMicDevices.IsOpen = true;
        }

        /// <summary>
        /// Closes both the mic and camera popups, whichever one is open, so this single handler can
        /// serve either confirm button.
        /// </summary>
        private void SetVideoOrAudio_Click(object sender, RoutedEventArgs e)
        {
            PopupMicDevices.IsOpen = false;
            PopupCameraDevices.IsOpen = false;
        }

        private void MicDeviceChanged(object sender, SelectionChangedEventArgs e)
        {
            PopupMicDevices.IsOpen = false;
        }

        private void CameraDeviceChanged(object sender, SelectionChangedEventArgs e)
        {
            PopupCameraDevices.IsOpen = false;
        }

        /// <summary>
        /// The popup name is used as declared in the markup.
        /// </summary>
        private void BtnLocalRecordingDevices_Click(object sender, RoutedEventArgs e)
        {
            PopuRecordingDevices.IsOpen = true;
        }

        private void SetRecording_Click(object sender, RoutedEventArgs e)
        {
            PopuRecordingDevices.IsOpen = false;
        }
    }
}
