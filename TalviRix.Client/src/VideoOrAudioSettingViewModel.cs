/*
 * Backs the device test dialog: two button methods toggle a microphone test and a speaker test on
 * the accessor, and the accessor's volume events feed the bound level properties. The button
 * caption doubles as the on/off state, so each toggle compares against the idle caption. Volume
 * events are subscribed on activation and dropped on deactivation, and a closing deactivation
 * resets captions and levels and stops both tests through OnDisposed.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using ManageLiteAV;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;

namespace TalviRix.Client
{
    public class VideoOrAudioSettingViewModel : Screen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IWindowManager windowManager;
        private readonly TrtcAccessor trtcAccessor;

        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public VideoOrAudioSettingViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, TrtcAccessor trtcAccessor)
        {
            this.eventAggregator = eventAggregator;
            this.windowManager = windowManager;
            this.trtcAccessor = trtcAccessor;
        }

        /// <summary>
        /// Built from the process working directory when the view model is created, so the test
        /// file is found only if that directory contains Resources\trtc.
        /// </summary>
        private string mTestPath = Environment.CurrentDirectory + "\\Resources\\trtc\\testspeak.mp3";

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _SeetingMic = "麦克风测试";

        public string SeetingMic
        {
            get { return _SeetingMic; }
            set
            {
                if (string.Equals(_SeetingMic, value, StringComparison.Ordinal)) return;
                _SeetingMic = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SeetingMic)));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _SeetingSpeaker = "扬声器测试";

        public string SeetingSpeaker
        {
            get { return _SeetingSpeaker; }
            set
            {
                if (string.Equals(_SeetingSpeaker, value, StringComparison.Ordinal)) return;
                _SeetingSpeaker = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SeetingSpeaker)));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint _MicVolume = 0;

        public uint MicVolume
        {
            get { return _MicVolume; }
            set
            {
                if (this._MicVolume == value) return;
                this._MicVolume = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MicVolume)));
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint _SpeakerVolume = 0;

        public uint SpeakerVolume
        {
            get { return _SpeakerVolume; }
            set
            {
                if (this._SpeakerVolume == value) return;
                this._SpeakerVolume = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SpeakerVolume)));
            }
        }

        /// <summary>
        /// Resets and stops both tests before closing so no test keeps running after the dialog
        /// goes away.
        /// </summary>
        public void BtnSettingClose()
        {
            OnDisposed();
            TryClose();
        }

        public void OnDisposed()
        {
            // Reassigning values already at their defaults raises no notifications, because each
            // setter returns early on equal values.
            SeetingMic = "麦克风测试";
            SeetingSpeaker = "扬声器测试";
            MicVolume = 0;
            SpeakerVolume = 0;
            trtcAccessor.StopMicDevice();
            trtcAccessor.StopSpeakerDevice();
        }

        public void BtnMeetingMic()
        {
            // The caption is the state: the idle text means no test is running, so changing these
            // caption strings here or in OnDisposed breaks the toggle.
            if (SeetingMic.Equals("麦克风测试"))
            {
                SeetingMic = "停止";
                trtcAccessor.StartMicDevice(200);
            }
            else
            {
                SeetingMic = "麦克风测试";
                // The level is zeroed so the meter does not keep showing the last reading after
                // the test stops.
                MicVolume = 0;
                trtcAccessor.StopMicDevice();
            }
        }

        public void BtnMeetingSpeaker()
        {
            // Same caption-as-state toggle; the speaker test plays the file at mTestPath.
            if (SeetingSpeaker.Equals("扬声器测试"))
            {
                SeetingSpeaker = "停止";
                trtcAccessor.StartSpeakerDevice(mTestPath);
            }
            else
            {
                SeetingSpeaker = "扬声器测试";
                SpeakerVolume = 0;
                trtcAccessor.StopSpeakerDevice();
            }
        }

        private void TrtcAccessor_TestVoiceVolume(object sender, uint userVolumes)
        {
            try
            {
                // Exceptions from updating the bound level are logged here instead of propagating
                // back into the accessor that raised the event.
                MicVolume = userVolumes;
            }
            catch (Exception err)
            {
                logger.Warn(err);
            }
        }

        private void TrtcAccessor_TestSpeakerVolume(object sender, uint e)
        {
            try
            {
                SpeakerVolume = e;
            }
            catch (Exception err)
            {
                logger.Warn(err);
            }
        }

        protected override void OnActivate()
        {
            // Subscribed on each activation and removed in OnDeactivate, so a deactivated model
            // stops receiving level updates.
            trtcAccessor.TestVoiceVolume += TrtcAccessor_TestVoiceVolume;
            trtcAccessor.TestSpeakerVolume += TrtcAccessor_TestSpeakerVolume;
            base.OnActivate();
        }

        protected override void OnDeactivate(bool close)
        {
            // Unsubscribing first stops volume events from reaching the model before OnDisposed
            // resets the levels to zero.
            trtcAccessor.TestVoiceVolume -= TrtcAccessor_TestVoiceVolume;
            trtcAccessor.TestSpeakerVolume -= TrtcAccessor_TestSpeakerVolume;
            // Closing the window by its title bar stops the running tests, as the close button does.
            if (close)
                OnDisposed();
            base.OnDeactivate(close);
        }

    }
}
