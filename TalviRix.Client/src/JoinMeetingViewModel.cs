/*
 * Backs a dialog for joining a meeting by room number and password. It validates both fields, then
 * signs in a casual user built from the logged-in account and the mic and camera choices. Next it
 * selects, fetches and joins the meeting, opens the room window for the member's role and closes
 * itself. Failures are reported through ErrorMessage rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Extensions;
using TalviRix.Client.Views.Logins;
using TalviRix.Framework.Exceptions;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Users;
using NLog;

namespace TalviRix.Client
{
    public class JoinMeetingViewModel : Screen
    {
        static readonly ILogger logger = LogManager.GetCurrentClassLogger();
        readonly HttpAccessor httpAccessor;
        readonly IWindowManager windowManager;

        public JoinMeetingViewModel(HttpAccessor httpAccessor, IWindowManager windowManager)
        {
            this.httpAccessor = httpAccessor;
            this.windowManager = windowManager;
        }

        string meetRoomNo;
        public string MeetRoomNo
        {
            get => this.meetRoomNo;
            set
            {
                if (string.Equals(this.meetRoomNo, value, StringComparison.Ordinal))
                    return;

                this.meetRoomNo = value;
                this.OnPropertyChanged(nameof(MeetRoomNo));
            }
        }

        string meetPwd;
        public string MeetPwd
        {
            get => this.meetPwd;
            set
            {
                if (string.Equals(this.meetPwd, value, StringComparison.Ordinal))
                    return;

                this.meetPwd = value;
                this.OnPropertyChanged(nameof(MeetPwd));
            }
        }

        /// <summary>
        /// Reads and writes GlobalVars.AutoMic directly, so the choice is shared with any other
        /// code that reads that value.
        /// </summary>
        public bool AtuoMic
        {
            get => GlobalVars.AutoMic;
            set
            {
                if (this.AtuoMic == value)
                    return;

                GlobalVars.AutoMic = value;
                this.OnPropertyChanged(nameof(AtuoMic));
            }
        }

        /// <summary>
        /// Same pattern as AtuoMic, over GlobalVars.AutoCamera.
        /// </summary>
        public bool AtuoCamera
        {
            get => GlobalVars.AutoCamera;
            set
            {
                if (this.AtuoCamera == value)
                    return;

                GlobalVars.AutoCamera = value;
                this.OnPropertyChanged(nameof(AtuoCamera));
            }
        }

        string errorMessage;
        public string ErrorMessage
        {
            get => this.errorMessage;
            set
            {
                if (string.Equals(this.errorMessage, value, StringComparison.Ordinal))
                    return;

                this.errorMessage = value;
                this.OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// Checks stop at the first failure, in this order: room number empty, room number not an
        /// Int32, password empty, password not an Int32. int.TryParse accepts a sign and
        /// surrounding whitespace and rejects out-of-range text, so "99999999999" fails while
        /// "0042" parses to 42.
        /// </summary>
        public async Task JoinMeeting()
        {
            

            if (string.IsNullOrEmpty(MeetRoomNo))
            {
                ErrorMessage = "会议房间号不能为空";
                return;
            }
            if (!int.TryParse(MeetRoomNo,out int roomNo))
            {
                ErrorMessage = "会议房间号应为数字类型";
                return;
            }
            if (string.IsNullOrEmpty(MeetPwd))
            {
                ErrorMessage = "会议密码不能为空";
                return;
            }
            if (!int.TryParse(MeetPwd, out int pwd))
            {
                ErrorMessage = "会议密码应为数字类型";
                return;
            }
           // Convert.ToInt32 turns each bool flag into 1 or 0; the name fields come from the
           // logged-in account's phone and user name.
           TalviRix_Casualuser casualuser = new TalviRix_Casualuser()
           {
               CasualUserName = httpAccessor.TalviRixUser.UserPhone,
               CasualNickName = httpAccessor.TalviRixUser.UserName,
               CasualMeetRoomNo = roomNo,
               CasualMeetPwd = pwd,
               CasualAtuoMic =Convert.ToInt32( this.AtuoMic),
               CasualAtuoCamera = Convert.ToInt32(this.AtuoCamera),
               CasualSmsCode = "000000",
               CasualLocalIs = 1,
               CasualSmsType = 1
               };

            try
            {
                TalviRix_Casualuser_Subclass data = await httpAccessor.TalviRixSmsSignInAsync(casualuser);
                // A null sign-in result ends the method quietly: no window opens and ErrorMessage
                // is left unchanged.
                if (data is not null)
                {
                    await this.httpAccessor.MeetSelectSecretaryAsync(data.CasualMeetId);

                    TalviRix_Meeting meeting = await this.httpAccessor.GetMeetingAsync(data.CasualMeetId);

                    TalviRix_MeetingMembersInfo info = await this.httpAccessor.JoinMeetingAsync(meeting);

                    // Same role switch as IntoMeetingViewModel.IntoMeeting: Announcer gets
                    // DirectorCenterViewModel, every other role LiveBroadcastViewModel.
                    Caliburn.Micro.Screen screen =
                        info.GetMemberRole() switch
                        {
                            CustomMembers.Announcer => IoC.Get<DirectorCenterViewModel>(),
                            _ => IoC.Get<LiveBroadcastViewModel>()
                        };

                    windowManager.ShowWindow(screen);
                    // Closes this dialog only after the room window is shown.
                    TryClose();
                }
            }
            catch (System.Net.WebException wex)
            {
                // A connection failure gets a fixed message, while status errors and all other
                // exceptions show their own message; the general catch has to stay last.
                logger.Error(wex);
                ErrorMessage = @"无法连接远程服务器，请检查连接或稍后再试。";
            }
            catch (HttpResposeStatusException rex)
            {
                logger.Error(rex);
                ErrorMessage = rex.Message;
            }
            catch (Exception ex)
            {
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
