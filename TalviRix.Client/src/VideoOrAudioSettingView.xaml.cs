/*
 * Fills the camera, microphone and speaker pickers from the TRTC device manager and writes the
 * user's choice back to it. On load the window subscribes to the accessor's DeviceChanged event
 * and builds all three lists; later events rebuild only the list whose device type changed, and
 * closing the window unsubscribes. Each refresh caches its device collection in a field. The
 * selection handlers look the picked name up in that same collection to get the device ID, make it
 * current and notify the accessor.
 */
using RENRILIO.Widgets;
using TalviRix.Client.Accessors;
using ManageLiteAV;
using System;
using System.ComponentModel;
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// VideoOrAudioSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoOrAudioSettingView : Window
    {
        private readonly TrtcAccessor trtcAccessor;
        /// <summary>
        /// The refresh methods cache these collections so the selection handlers resolve names
        /// against the same list the picker was filled from. The current-device fields hold what
        /// the manager reported at the last refresh.
        /// </summary>
        ITRTCDeviceCollection mCameraDeviceList;
        ITRTCDeviceInfo mCameraDevice;

        ITRTCDeviceCollection mMicDeviceList;
        ITRTCDeviceInfo mMicDevice;
        ITRTCDeviceInfo mSpeakerDevice;
        ITRTCDeviceCollection mSpeakerDeviceList;

        public VideoOrAudioSettingView()
        {
            // The constructor takes no arguments, so the accessor is pulled from the
            // Caliburn.Micro container rather than passed in.
            trtcAccessor = Caliburn.Micro.IoC.Get<TrtcAccessor>();
            InitializeComponent();

        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Detaches from the accessor so device events after closing no longer rebuild this
            // window's pickers or keep it referenced by the accessor.
            trtcAccessor.DeviceChanged -= TrtcAccessor_DeviceChanged;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            trtcAccessor.DeviceChanged += TrtcAccessor_DeviceChanged;
            RefreshCameraDeviceList();
            RefreshMicDeviceList();
            RefreshSpeakerList();
        }

        private void TrtcAccessor_DeviceChanged(object sender, TRTVedioSetting e)
        {
            if (e.type == TRTCDeviceType.TRTCDeviceTypeMic)         // 麦克风
            {
                RefreshMicDeviceList();
            }
            else if (e.type == TRTCDeviceType.TRTCDeviceTypeSpeaker) // 扬声器，外音播放设备
            {
                RefreshSpeakerList();
            }
            else if (e.type == TRTCDeviceType.TRTCDeviceTypeCamera)  // 摄像头
            {
                RefreshCameraDeviceList();
            }
        }

        private void RefreshCameraDeviceList()
        {
            if (trtcAccessor.Trtc == null) return;
            // Clearing first keeps item positions equal to the device indices i used below, which
            // the SelectedIndex assignment relies on.
            MeetVideo.Items.Clear();
            mCameraDeviceList = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeCamera);
            if (mCameraDeviceList.getCount() == 0)
            {
                // With no cameras a single empty entry is shown and selected; the empty-text check
                // in MeetVideo_SelectionChanged then makes that selection a no-op.
                MeetVideo.Items.Add("");
                MeetVideo.SelectedIndex = 0;
                return;
            }

            mCameraDevice = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera);

            for (uint i = 0; i < mCameraDeviceList.getCount(); i++)
            {
                MeetVideo.Items.Add(mCameraDeviceList.getDeviceName(i));
                // Matching is by display name, so the selected index ends up on the last entry
                // whose name equals the current device's.
                if (mCameraDevice.getDeviceName().Equals(mCameraDeviceList.getDeviceName(i)))
                {
                    MeetVideo.SelectedIndex = (int)i;
                }
            }
            // When the manager reports no current camera, the first entry is chosen; e.g. two
            // cameras and an empty current name give no match in the loop, so index 0 is selected.
            if (string.IsNullOrEmpty(mCameraDevice.getDeviceName()) && mCameraDeviceList.getCount() != 0)
            {
                MeetVideo.SelectedIndex = 0;
            }
        }

        private void RefreshMicDeviceList()
        {
            if (trtcAccessor.Trtc == null) return;
            MeetMic.Items.Clear();
            mMicDeviceList = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeMic);
            if (mMicDeviceList.getCount() == 0)
            {
                MeetMic.Items.Add("");
                MeetMic.SelectedIndex = 0;
                return;
            }
            mMicDevice = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic);
            for (uint i = 0; i < mMicDeviceList.getCount(); i++)
            {
                MeetMic.Items.Add(mMicDeviceList.getDeviceName(i));
                // Only a name match sets the selection here, so with no matching current
                // microphone the freshly cleared picker keeps no selected item.
                if (mMicDevice.getDeviceName().Equals(mMicDeviceList.getDeviceName(i)))
                    MeetMic.SelectedIndex = (int)i;
            }
        }

        private void RefreshSpeakerList()
        {
            if (trtcAccessor.Trtc == null) return;
            MeetSpeaker.Items.Clear();
            mSpeakerDeviceList = trtcAccessor.Trtc.getDeviceManager().getDevicesList(TRTCDeviceType.TRTCDeviceTypeSpeaker);
            if (mSpeakerDeviceList.getCount() == 0)
            {
                MeetSpeaker.Items.Add("");
                MeetSpeaker.SelectedIndex = 0;
                return;
            }
            mSpeakerDevice = trtcAccessor.Trtc.getDeviceManager().getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeSpeaker);
            for (uint i = 0; i < mSpeakerDeviceList.getCount(); i++)
            {
                MeetSpeaker.Items.Add(mSpeakerDeviceList.getDeviceName(i));
                if (mSpeakerDevice.getDeviceName().Equals(mSpeakerDeviceList.getDeviceName(i)))
                    MeetSpeaker.SelectedIndex = (int)i;
            }
        }

        private void MeetVideo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Both guards skip the empty placeholder entry and the moment the picker has been
            // cleared and has no selection.
            if (string.IsNullOrEmpty(MeetVideo.Text)) return;
            if (MeetVideo.SelectedValue == null) return;
            string name = MeetVideo.SelectedValue.ToString();
            // The picked name is mapped back to a device ID through the cached collection; if two
            // devices share that name, each is set in turn and the last one stays current.
            for (uint i = 0; i < mCameraDeviceList.getCount(); i++)
            {
                if (mCameraDeviceList.getDeviceName(i).Equals(name))
                {
                    trtcAccessor.Trtc.getDeviceManager().setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera, mCameraDeviceList.getDevicePID(i));
                    // After the manager switches device, the accessor is told the new ID as well.
                    trtcAccessor.OnCameraDeviceChange(mCameraDeviceList.getDevicePID(i)); 
                }
            }
        }

        private void MeetMic_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MeetMic.Text)) return;
            if (MeetMic.SelectedValue == null) return;
            string name = MeetMic.SelectedValue.ToString();
            for (uint i = 0; i < mMicDeviceList.getCount(); i++)
            {
                if (mMicDeviceList.getDeviceName(i).Equals(name))
                {
                    trtcAccessor.Trtc.getDeviceManager().setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic, mMicDeviceList.getDevicePID(i));
                    trtcAccessor.OnMicDeviceChange(mMicDeviceList.getDevicePID(i));
                }
            }
        }

        private void MeetSpeaker_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(MeetSpeaker.Text)) return;
            if (MeetSpeaker.SelectedValue == null) return;
            string name = MeetSpeaker.SelectedValue.ToString();
            for (uint i = 0; i < mSpeakerDeviceList.getCount(); i++)
            {
                if (mSpeakerDeviceList.getDeviceName(i).Equals(name))
                {
                    trtcAccessor.Trtc.getDeviceManager().setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeSpeaker, mSpeakerDeviceList.getDevicePID(i));
                    trtcAccessor.OnSpeakerDeviceChange(mSpeakerDeviceList.getDevicePID(i));
                }
            }
        }
    }

}
