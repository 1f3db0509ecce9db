/*
 * Bindable model for one chat message row. Each property setter compares the new value with its
 * backing field and stores it and raises PropertyChanged only when the two differ, so reassigning
 * an equal value stays silent. Four of the backing stores are public fields, which other code can
 * write directly.
 */
using TalviRix.Framework.Helpers;
using System.Windows.Media;

namespace TalviRix.Framework.Models
{
    public class SendMessageInfo : NotifyBase
    {
        private string _Location;
        private string _Avatar;
        private string _MessageType;
        private string _GuId_Message_Sender;
        private string _MessageSeqId;
        private bool _ShutUpStatus;
        private int _ShutUpTime;
        private string _MessageTypeColor;
        private Brush _MessageTypeBackground;
        private string _MessageTypeVisibility;
        /// <summary>
        /// Writing these public fields directly changes what the matching property returns without
        /// raising any notice, so bound views keep the old value until a later notice.
        /// </summary>
        public string ReceiveTask_Message;
        public string Nick_Name;
        public string SendTask_Message;
        public string Task_Image;

        public string Location
        {
            get { return _Location; }
            set
            {
                // String != compares text, so assigning equal text, or null over null, raises
                // nothing.
                if (_Location != value)
                {
                    _Location = value;
                    this.NotifyPropertyChanged("Location");
                }
            }
        }

        public string Avatar
        {
            get { return _Avatar; }
            set
            {
                if (_Avatar != value)
                {
                    _Avatar = value;
                    this.NotifyPropertyChanged("Avatar");
                }
            }
        }

        public string MessageType
        {
            get { return _MessageType; }
            set
            {
                if (_MessageType != value)
                {
                    _MessageType = value;
                    this.NotifyPropertyChanged("MessageType");
                }
            }
        }

        public string GuId_Message_Sender
        {
            get { return _GuId_Message_Sender; }
            set
            {
                if (_GuId_Message_Sender != value)
                {
                    _GuId_Message_Sender = value;
                    this.NotifyPropertyChanged("GuId_Message_Sender");
                }
            }
        }

        public string MessageSeqId
        {
            get { return _MessageSeqId; }
            set
            {
                if (_MessageSeqId != value)
                {
                    _MessageSeqId = value;
                    this.NotifyPropertyChanged("MessageSeqId");
                }
            }
        }

        public bool ShutUpStatus
        {
            get { return _ShutUpStatus; }
            set
            {
                // A new instance starts at false, so setting false before any other value raises
                // no notice.
                if (_ShutUpStatus != value)
                {
                    _ShutUpStatus = value;
                    this.NotifyPropertyChanged("ShutUpStatus");
                }
            }
        }

        public int ShutUpTime
        {
            get { return _ShutUpTime; }
            set
            {
                // Starts at 0, so assigning 0 on a new instance stays silent.
                if (_ShutUpTime != value)
                {
                    _ShutUpTime = value;
                    this.NotifyPropertyChanged("ShutUpTime");
                }

            }
        }

        /// <summary>
        /// Colour kept as text rather than a Color or Brush value.
        /// </summary>
        public string MessageTypeColor
        {
            get { return _MessageTypeColor; }
            set
            {
                if (_MessageTypeColor != value)
                {
                    _MessageTypeColor = value;
                    this.NotifyPropertyChanged("MessageTypeColor");
                }
            }
        }

        public Brush MessageTypeBackground
        {
            get { return _MessageTypeBackground; }
            set
            {
                // Brush has no value equality here, so a different brush object with the same
                // colour still counts as a change and notifies.
                if (_MessageTypeBackground != value)
                {
                    _MessageTypeBackground = value;
                    this.NotifyPropertyChanged("MessageTypeBackground");
                }
            }
        }

        /// <summary>
        /// Visibility is kept as a string here, not as a Visibility value.
        /// </summary>
        public string MessageTypeVisibility
        {
            get { return _MessageTypeVisibility; }
            set
            {
                if (_MessageTypeVisibility != value)
                {
                    _MessageTypeVisibility = value;
                    this.NotifyPropertyChanged("MessageTypeVisibility");
                }
            }
        }

        public string ReceiveTaskMessage
        {
            get { return ReceiveTask_Message; }
            set
            {
                if (ReceiveTask_Message != value)
                {
                    ReceiveTask_Message = value;
                    // The notice uses the property name, not the field name, so bindings must
                    // point at ReceiveTaskMessage.
                    this.NotifyPropertyChanged("ReceiveTaskMessage");
                }
            }
        }

        public string NickName
        {
            get { return Nick_Name; }
            set
            {
                if (Nick_Name != value)
                {
                    Nick_Name = value;
                    this.NotifyPropertyChanged("NickName");
                }
            }
        }

        public string SendTaskMessage
        {
            get { return SendTask_Message; }
            set
            {
                if (SendTask_Message != value)
                {
                    SendTask_Message = value;
                    this.NotifyPropertyChanged("SendTaskMessage");
                }
            }
        }

        public string TaskImage
        {
            get { return Task_Image; }
            set
            {
                if (Task_Image != value)
                {
                    Task_Image = value;
                    this.NotifyPropertyChanged("TaskImage");
                }
            }
        }
    }
}
