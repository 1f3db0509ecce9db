/*
 * Holds one attendee's bindable state: member identity, ordering, display strings and on/off flags
 * for local, camera, mic, role, operate rights and popup. Each property is backed by a private
 * field, and its setter raises PropertyChanged through Caliburn's PropertyChangedBase only when
 * the stored value actually changes, so bound views refresh once per real change. No property
 * depends on another, and the class has no logic beyond storing values and notifying.
 */
using Caliburn.Micro;
using System.ComponentModel;
using System.Diagnostics;

namespace TalviRix.Client
{
    public class AttendeeModel : PropertyChangedBase
    {
        public string MemberId
        {
            get => memberId;
            // Strings compare ordinally, so a case-only change such as "a" to "A" still notifies,
            // while assigning null over null or an equal string raises nothing.
            set { if (string.Equals(memberId, value, System.StringComparison.Ordinal)) return; memberId = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(MemberId))); }
        }

        public int OrderIndex
        {
            get => orderIndex;
            // Setting OrderIndex to the value it already holds (e.g. 3 over 3) returns early with
            // no event; any other int, including a negative one, is stored unchecked.
            set { if (orderIndex == value) return; orderIndex = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(OrderIndex))); }
        }

        public string MeetOrder
        {
            get => meetOrder;
            set { if (string.Equals(meetOrder, value, System.StringComparison.Ordinal)) return; meetOrder = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(MeetOrder))); }
        }

        public string JoinAvatar
        {
            get => joinAvatar;
            set { if (string.Equals(joinAvatar, value, System.StringComparison.Ordinal)) return; joinAvatar = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(JoinAvatar))); }
        }

        public string MeetName
        {
            get => meetName;
            set { if (string.Equals(meetName, value, System.StringComparison.Ordinal)) return; meetName = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(MeetName))); }
        }

        public bool IsLocal
        {
            get => isLocal;
            // Flag setters follow the same pattern: switching false to true raises one IsLocal
            // change, and setting true again raises none.
            set { if (isLocal == value) return; isLocal = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLocal))); }
        }

        public bool IsCameraOn
        {
            get => isCameraOn;
            set { if (isCameraOn == value) return; isCameraOn = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCameraOn))); }
        }

        public bool IsMicOn
        {
            get => isMicOn;
            set { if (isMicOn == value) return; isMicOn = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMicOn))); }
        }

        public bool IsCompereOrDirector
        {
            get => isCompereOrDirector;
            set { if (isCompereOrDirector == value) return; isCompereOrDirector = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCompereOrDirector))); }
        }

        public bool CanOperate
        {
            get => canOperate;
            set { if (canOperate == value) return; canOperate = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanOperate))); }
        }

        public bool IsShowPopup
        {
            get => isShowPopup;
            set { if (isShowPopup == value) return; isShowPopup = value; OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowPopup))); }
        }

        /// <summary>
        /// Backing fields are hidden from the debugger's variable view, so inspecting an instance
        /// shows only the public properties that raise notifications.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string memberId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int orderIndex;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string meetOrder;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string joinAvatar;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string meetName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isLocal;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCameraOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isMicOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isCompereOrDirector;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool canOperate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isShowPopup;
    }
}
