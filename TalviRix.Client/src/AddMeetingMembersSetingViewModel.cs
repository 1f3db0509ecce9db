/*
 * Keeps the member list of one meeting in step with the server. On activation, and after each
 * successful add or removal, it clears MyMeetings and refills it with the authorization list
 * fetched for the meeting's MeetId. Submit takes the role and phone controls from the view, checks
 * them locally, then sends a registration request. A StatusCode of "0" counts as success; any
 * other code puts the server's StatusMessage in ErrorMessage. EndMeeting only sends the conclude
 * update after the user confirms.
 */
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace TalviRix.Client
{
    /// <summary>
    /// Screen for one meeting's member list; talviRix_Meeting must be set before activation, since
    /// loading, adding and ending all read its MeetId.
    /// </summary>
    public class AddMeetingMembersSetingViewModel : Screen
    {
        private readonly HttpAccessor httpAccessor;
        private readonly WindowAccessor windowAccessor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TalviRix_Meeting _talviRix_Meeting;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ErrorMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BindableCollection<TalviRix_MeetingMembersInfo> _MyMeetings = new BindableCollection<TalviRix_MeetingMembersInfo>();

        public AddMeetingMembersSetingViewModel(HttpAccessor httpAccessor, WindowAccessor windowAccessor)
        {
            this.httpAccessor = httpAccessor;
            this.windowAccessor = windowAccessor;
        }

        public TalviRix_Meeting talviRix_Meeting
        {
            get { return _talviRix_Meeting; }
            set
            {
                if(Equals(_talviRix_Meeting, value)) return;
                _talviRix_Meeting = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(talviRix_Meeting)));
            }
        }

        public BindableCollection<TalviRix_MeetingMembersInfo> MyMeetings
        {
            get { return _MyMeetings; }
            private set
            {
                // Compares against the getter, which returns _MyMeetings, so this is the same
                // check as comparing the field directly.
                if(Equals(MyMeetings, value)) return;
                _MyMeetings = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MyMeetings)));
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
        /// The controls arrive as object and are cast directly, so passing anything other than a
        /// ComboBox and a TextBox throws InvalidCastException.
        /// </summary>
        public async Task Submit(object roleControl, object phoneControl)
        {
            // Clears the earlier message first, so a message only stays on screen if this attempt
            // fails too.
            this.ErrorMessage = string.Empty;
            var roleComboBox = (ComboBox)roleControl;
            var phoneTextBox = (TextBox)phoneControl;
            var role= roleComboBox.SelectedValue;
            var phone= phoneTextBox.Text;
            // Validation runs before anything else, so a missing role or a bad phone never reaches
            // the server; it also guarantees role is non-null before Convert.ToInt32 below.
            var (result, errMsg) = ValidatePhone(phone, role);
            if (!result)
            {
                this.ErrorMessage = errMsg;
                ResetUserInfo();
                return;
            }

            SelectUserPhoneInfo selectUser = new SelectUserPhoneInfo()
            {
                UserName = phone,
                MeetId = talviRix_Meeting.MeetId,
                meetRole = Convert.ToInt32(role),
                MeetTitle = talviRix_Meeting.MeetTitle,
                StartTime =talviRix_Meeting.StartTime
            };

            // The request carries the meeting's title and start time as well as the phone and
            // role. A "0" status triggers a full reload so the new member shows up.
            var response = await httpAccessor.SelectUserRegisterAsync(selectUser);
            if (response.StatusCode == "0")
            {
                await TryLoad();
            }
            else
            {
                ErrorMessage = response.StatusMessage;
                return;
            }
        }

        public void Cancel()
        {
            TryClose();
        }

        public async Task EndMeeting()
        {
            // If the user declines, nothing is sent and the screen stays as it is.
            bool confirmed=await windowAccessor.ConfirmAsync("确认是否结束会议？会议结束后不可恢复。", "退出");
            if (confirmed)
            {
                await httpAccessor.UpdateMeeting(talviRix_Meeting.MeetId, talviRix_Meeting.IMGroupId, CustomMeeting.Conclude);
            }
        }

        public void ResetUserInfo()
        {
            
        }
        /// <summary>
        /// Checks run in order and the first failure wins: role, then empty phone, then the
        /// pattern. The pattern needs exactly 11 digits, with a leading 1 and a second digit from 3
        /// to 9. For example, "13812345678" passes, "12812345678" fails on the second digit, and
        /// "1381234567" fails for having 10 digits.
        /// </summary>
        public (bool Succes,string Message) ValidatePhone(string phone,object meetRole)
        {
            if (meetRole == null)
            {
                return (false, "请指定用户角色");
            }
            if (string.IsNullOrEmpty(phone))
            {
                return (false, "手机号不能为空");
            }
            var result = Regex.IsMatch(phone, @"^1[3456789]\d{9}$");
            if (!result)
            {
                return (false, "请输入正确手机号");
            }

            return (true, string.Empty);
        }

        private async Task TryLoad()
        {
            // The list is emptied before the request is awaited, so it shows no members while the
            // request runs; the new entries are added in one AddRange call.
            MyMeetings.Clear();
            SelectUserPhoneInfo selectUser = new SelectUserPhoneInfo()
            {
                MeetId = talviRix_Meeting.MeetId
            };
            var info = await httpAccessor.MeetingAuthorizationAsync(selectUser);
            MyMeetings.AddRange(info);
        }

        public async Task DeleteMeetingAssistant(TalviRix_MeetingMembersInfo member)
        {
            var info = await httpAccessor.DeleteUserAssistantAsync(member);
            if (info.StatusCode == "0")
            {
                await TryLoad();
            }
            else
            {
                ErrorMessage = info.StatusMessage;
            }
        }

        /// <summary>
        /// On success the local list is not reloaded, so the shown member keeps whatever values it
        /// already had.
        /// </summary>
        public async Task OffOnCombinationStream(TalviRix_MeetingMembersInfo member)
        {
            var info = await httpAccessor.UpdateUserAssistantPermissionsStreamAsync(member);
            if (info.StatusCode == "0")
            {
            }
            else
            {
                ErrorMessage = info.StatusMessage;
            }
        }
        /// <summary>
        /// Being async void, activation returns before the load completes, and callers cannot await
        /// it.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();
            await TryLoad();
        }
    }
}
