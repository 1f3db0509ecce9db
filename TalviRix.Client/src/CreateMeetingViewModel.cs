/*
 * Builds a new meeting from form fields in which the date and the hour/minute of each end are
 * chosen separately. CreateMeeting joins them into full start and end times, validates fields and
 * times, and posts the meeting. On success it reloads the list on IntoMeetingScreen and closes.
 * Each failure, whether from validation, connection, HTTP status or anything else, ends up as text
 * in ErrorMessage. IntoMeetingScreen has to be set by whoever opens this screen, because a
 * successful create dereferences it.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Framework.Exceptions;
using MeldaVex.DapperFramework;
using MeldaVex.DapperFramework.Entity;
using ELab.Widgets;
using NLog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace TalviRix.Client
{
    public class CreateMeetingViewModel : Screen
    {
        private readonly HttpAccessor httpAccessor;
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IntoMeetingViewModel _IntoMeetingScreen;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MeetTitle;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _StartTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _EndTime;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StartHour;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _EndHour;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _StartMinute;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _EndMinute;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MeetOrigin;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _MeetPwd;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Title;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ErrorMessage;

        public CreateMeetingViewModel(HttpAccessor httpAccessor)
        {
            // The dates hold midnight of today, and the chosen hour and minute are added to them
            // later. The end hour is the hour two hours from now, wrapping past midnight. At
            // 23:10, for example, EndHour becomes 1 while EndTime stays today, which gives an end
            // of 01:00 before the 23:00 start. Minutes start at 0, so at 14:25 the default start
            // of 14:00 is already past and fails the start-time check until changed.
            _StartTime = DateTime.Now.Date;
            _EndTime = DateTime.Now.Date;
            _StartHour = DateTime.Now.Hour;
            _EndHour = DateTime.Now.AddHours(2).Hour;
            _StartMinute = 0;
            _EndMinute = 0;

            // Sources for the hour (0–23) and minute (0–59) pickers.
            HourDatas = Enumerable.Range(0, 24).ToArray();
            MinuteDatas = Enumerable.Range(0, 60).ToArray();

            this.httpAccessor = httpAccessor;
        }

        /// <summary>
        /// Only read after a successful create. If it is null there, the resulting
        /// NullReferenceException falls to the general catch after the meeting already exists on
        /// the server.
        /// </summary>
        public IntoMeetingViewModel IntoMeetingScreen
        {
            get { return _IntoMeetingScreen; }
            set
            {
                if(Equals(_IntoMeetingScreen, value)) return;
                _IntoMeetingScreen = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IntoMeetingScreen)));
            }
        }

        public string MeetTitle
        {
            get { return _MeetTitle; }
            set
            {
                if(string.Equals(_MeetTitle, value, StringComparison.Ordinal)) return;
                _MeetTitle = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MeetTitle)));
            }
        }

        public DateTime StartTime
        {
            get { return _StartTime; }
            set
            {
                if(DateTime.Equals(_StartTime, value)) return;
                _StartTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartTime)));
            }
        }

        public DateTime EndTime
        {
            get { return _EndTime; }
            set
            {
                if(DateTime.Equals(_EndTime, value)) return;
                _EndTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndTime)));
            }
        }

        public int StartHour
        {
            get { return _StartHour; }
            set
            {
                if(_StartHour == value) return;
                _StartHour = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartHour)));
            }
        }

        public int EndHour
        {
            get { return _EndHour; }
            set
            {
                if(_EndHour == value) return;
                _EndHour = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndHour)));
            }
        }

        public int StartMinute
        {
            get { return _StartMinute; }
            set
            {
                if(_StartMinute == value) return;
                _StartMinute = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StartMinute)));
            }
        }

        public int EndMinute
        {
            get { return _EndMinute; }
            set
            {
                if(_EndMinute == value) return;
                _EndMinute = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndMinute)));
            }
        }

        public int[] HourDatas { get; }

        public int[] MinuteDatas { get; }

        public string MeetOrigin
        {
            get { return _MeetOrigin; }
            set
            {
                if(string.Equals(_MeetOrigin, value, StringComparison.Ordinal)) return;
                _MeetOrigin = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MeetOrigin)));
            }
        }

        public string MeetPwd
        {
            get { return _MeetPwd; }
            set
            {
                if(string.Equals(_MeetPwd, value, StringComparison.Ordinal)) return;
                _MeetPwd = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MeetPwd)));
            }
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                if(string.Equals(_Title, value, StringComparison.Ordinal)) return;
                _Title = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set
            {
                if(string.Equals(_ErrorMessage, value, StringComparison.Ordinal)) return;
                _ErrorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }

        /// <summary>
        /// Throws on the first empty field, in this order, so only one message is shown at a time.
        /// </summary>
        private void ValidateFormData()
        {
            if(string.IsNullOrEmpty(MeetTitle)) throw new ValidateException("标题不可为空");
            if(string.IsNullOrEmpty(MeetPwd)) throw new ValidateException("会议密码不能为空");
            if(string.IsNullOrEmpty(Title)) throw new ValidateException("会议独家提供商不可为空");
            if(string.IsNullOrEmpty(MeetOrigin)) throw new ValidateException("组织方不可为空");
        }

        public async Task CreateMeeting()
        {
            try
            {
                ValidateFormData();
                // Adding hour and minute to the date assumes StartTime and EndTime hold midnight,
                // as the constructor sets them. A date at midnight with StartHour 9 and
                // StartMinute 30 gives 09:30 that day; any time part already on the date would be
                // added on top.
                var meeting = new TalviRix_CreateMeeting
                {
                    MeetTitle = MeetTitle,
                    StartTime = StartTime.AddHours(StartHour).AddMinutes(StartMinute),
                    EndTime = EndTime.AddHours(EndHour).AddMinutes(EndMinute),
                    MeetStatus = CustomStatus.Wait,
                    MeetOrigin = MeetOrigin,
                    Title = Title,
                    MeetPwd = MeetPwd
                };
                // Checked on the combined times. A start equal to the end passes, because only a
                // start later than the end is rejected.
                if(meeting.StartTime < DateTime.Now) throw new ValidateException("开始时间不可早于当前时间");
                if(meeting.StartTime > meeting.EndTime) throw new ValidateException("结束时间不可早于开始时间");
                // A false result neither sets a message nor closes the window.
                var result = await httpAccessor.UserCreateMeetingAsync(meeting);
                if(result)
                {
                    // The list is reloaded before closing, so the new meeting is already there
                    // when this window goes away.
                    await IntoMeetingScreen.LoadMeetingsAsync();
                    TryClose();
                }
            }
            catch(ValidateException vex)
            {
                // Validation failures are shown without being logged.
                ErrorMessage = vex.Message;
            }
            catch(WebException wex)
            {
                logger.Error(wex);
                // A connection failure shows a fixed message rather than the exception text.
                ErrorMessage = "无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch(HttpResposeStatusException rex)
            {
                logger.Error(rex);
                ErrorMessage = rex.Message;
            }
            catch(Exception ex)
            {
                // Only the message text is logged here, not the full exception as in the branches
                // above.
                logger.Error(ex.Message);
                ErrorMessage = ex.Message;
            }
        }

        public void Cancel()
        {
            TryClose();
        }
    }
}
