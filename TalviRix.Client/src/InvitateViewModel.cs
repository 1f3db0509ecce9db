/*
 * Holds the meeting details shown in the invitation window. Submit formats them into a multi-line
 * text, puts it on the clipboard and closes the screen. Each setter raises a change notification
 * only when the new value differs, using ordinal comparison for strings and value equality for the
 * room number.
 */
using Caliburn.Micro;
using System;
using System.Windows;

namespace TalviRix.Client
{
    public class InvitateViewModel : Screen
    {
        private string meetTitle;
        public string MeetTitle
        {
            get => meetTitle;
            set
            {
                if (string.Equals(meetTitle, value, StringComparison.Ordinal)) return;
                meetTitle = value;
                NotifyOfPropertyChange(() => MeetTitle);
            }
        }

        private int meetRoomNo;
        public int MeetRoomNo
        {
            get => meetRoomNo;
            set
            {
                if (meetRoomNo == value) return;
                meetRoomNo = value;
                NotifyOfPropertyChange(() => MeetRoomNo);
            }
        }

        private string meetPwd;
        public string MeetPwd
        {
            get => meetPwd;
            set
            {
                if (string.Equals(meetPwd, value, StringComparison.Ordinal)) return;
                meetPwd = value;
                NotifyOfPropertyChange(() => MeetPwd);
            }
        }

        private string meetTime;
        public string MeetTime
        {
            get => meetTime;
            set
            {
                if (string.Equals(meetTime, value, StringComparison.Ordinal)) return;
                meetTime = value;
                NotifyOfPropertyChange(() => MeetTime);
            }
        }

        private string downLoadUrl;
        public string DownLoadUrl
        {
            get => downLoadUrl;
            set
            {
                if (string.Equals(downLoadUrl, value, StringComparison.Ordinal)) return;
                downLoadUrl = value;
                NotifyOfPropertyChange(() => DownLoadUrl);
            }
        }

        public void Submit()
        {
            // Each field gets its own labelled line. For example, MeetRoomNo 12345 gives the line
            // 会议号:12345, and a null MeetPwd leaves 密码: with nothing after it.
            var invitation = $"会议主题:{MeetTitle}{Environment.NewLine}会议号:{MeetRoomNo}{Environment.NewLine}密码:{MeetPwd}{Environment.NewLine}时间:{MeetTime}{Environment.NewLine}下载地址:{DownLoadUrl}";
            Clipboard.SetDataObject(invitation);
            // The text is copied before closing, so it is already on the clipboard when the window
            // goes away.
            TryClose();
        }
    }
}
