/*
 * Represents one meeting member for binding, with an identity, a local flag and camera, mic and
 * screen-share states. Id and IsLocal can be set freely, but the three media flags have private
 * setters and change only through SetOpetateState, which routes a TrtcOperateType to the matching
 * flag; every setter notifies only on an actual change.
 */
using Caliburn.Micro;
using RENRILIO.Widgets;
using System.ComponentModel;
using System.Diagnostics;

namespace TalviRix.Client
{
    public class MeetMemberViewModel : PropertyChangedBase
    {
        public string Id
        {
            get => id;
            set { if (string.Equals(id, value, System.StringComparison.Ordinal)) return; id = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id))); }
        }

        public bool IsLocal
        {
            get => isLocal;
            set { if (isLocal == value) return; isLocal = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLocal))); }
        }

        public bool IsCameraOn
        {
            get => isCameraOn;
            private set { if (isCameraOn == value) return; isCameraOn = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCameraOn))); }
        }

        public bool IsMicOn
        {
            get => isMicOn;
            private set { if (isMicOn == value) return; isMicOn = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMicOn))); }
        }

        public bool IsShareScreenOn
        {
            get => isShareScreenOn;
            private set { if (isShareScreenOn == value) return; isShareScreenOn = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShareScreenOn))); }
        }

        /// <summary>修改成员状态</summary>
        internal void SetOpetateState(TrtcOperateType operate, bool state)
        {
            // Operate values other than Camera, Mic and ShareScreen match no case and leave all
            // flags untouched; e.g. SetOpetateState(Mic, true) on a muted member sets IsMicOn and
            // raises one PropertyChanged, and calling it again raises nothing.
            switch (operate)
            {
                case TrtcOperateType.Camera:
                    IsCameraOn = state; break;
                case TrtcOperateType.Mic:
                    IsMicOn = state; break;
                case TrtcOperateType.ShareScreen:
                    IsShareScreenOn = state; break;
            }
        }


        /// <summary>
        /// Fields are hidden from the debugger so only the notifying properties appear.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isLocal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCameraOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isMicOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isShareScreenOn;
    }
}
