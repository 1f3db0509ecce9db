/*
 * Keeps the list of requests shown to the user and updates it from two sides. Aggregator
 * notifications add or remove rows. The consent, refuse and hang-up actions change a row's status,
 * and refuse and hang-up also drop the row and tell the server. MyMeetings is the bound
 * collection, and EvenMichaelCount follows it through a CollectionChanged hook set up in the
 * constructor. Assigning EvenMichaelInfos replaces every row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Framework.Models;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using LiteDB;
using NAudio.Wave;
using Newtonsoft.Json;
using NLog;
using Screen = Caliburn.Micro.Screen;

namespace TalviRix.Client
{
    public class EvenMichaelPersonnelViewModel : Screen,IHandle<EvenMichaelNotification>
    {
        private readonly IWindowManager windowManager;
        private readonly HttpAccessor httpAccessor;
        private readonly WindowAccessor windowAccessor;
        private List<TalviRix_EvenMichaelInfo> _evenMichaelInfos = new List<TalviRix_EvenMichaelInfo>();
        private BindableCollection<TalviRix_EvenMichaelInfo> _myMeetings = new BindableCollection<TalviRix_EvenMichaelInfo>();

        public EvenMichaelPersonnelViewModel(IWindowManager windowManager, HttpAccessor httpAccessor, WindowAccessor windowAccessor)
        {
            this.windowManager = windowManager;
            this.httpAccessor = httpAccessor;
            this.windowAccessor = windowAccessor;

            // Subscribing makes the shared aggregator deliver each published
            // EvenMichaelNotification to Handle.
            IoC.Get<IEventAggregator>().Subscribe(this);
            // The count is computed, not stored, so without this hook a binding to
            // EvenMichaelCount would not refresh when rows are added or removed.
            MyMeetings.CollectionChanged += (s, e) => OnPropertyChanged(new PropertyChangedEventArgs(nameof(EvenMichaelCount)));
        }

        /// <summary>
        /// Reads the live collection count; its change notice follows every change to MyMeetings.
        /// </summary>
        public int EvenMichaelCount => MyMeetings.Count;

        public List<TalviRix_EvenMichaelInfo> EvenMichaelInfos
        {
            get => _evenMichaelInfos;
            set
            {
                // List equality is by reference, so setting the same list again, even after its
                // contents changed, leaves MyMeetings untouched.
                if (Equals(EvenMichaelInfos, value)) return;
                _evenMichaelInfos = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EvenMichaelInfos)));
                // The view lists MyMeetings, so the server's requests replace its rows.
                MyMeetings.Clear();
                MyMeetings.AddRange(value);
            }
        }

        public BindableCollection<TalviRix_EvenMichaelInfo> MyMeetings
        {
            get => _myMeetings;
            private set
            {
                if (Equals(MyMeetings, value)) return;
                _myMeetings = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EvenMichaelCount)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MyMeetings)));
            }
        }

        public void ConsentMichael(TalviRix_EvenMichaelInfo request)
        {
            // Looks the request up by Id in the bound list, so the row that gets edited is the
            // listed object even when the argument is a different instance with the same Id.
            TalviRix_EvenMichaelInfo listed = MyMeetings.Where(x => x.Id == request.Id).FirstOrDefault();

            // Unlike refuse and hang-up, consent keeps the row and calls nothing on the server. It
            // only sets EvenCheckStatus to 正常 and EvenStatus to 1, where rows added by Handle
            // start at 0.
            listed.EvenCheckStatus = CustomEvenStatus.正常;
            listed.EvenStatus = 1;
        }

        public async void RefuseMichael(TalviRix_EvenMichaelInfo request)
        {
            // The row leaves the list before the server call, so the view updates at once. The
            // same object, now carrying its new check status, is what the delete call receives.
            MyMeetings.Remove(request);
            request.EvenCheckStatus = CustomEvenStatus.拒绝接受;

            await this.httpAccessor.DeleteLinkTheMicMeetingsAsync(request);
        }

        public async void HangUpSeting(TalviRix_EvenMichaelInfo request)
        {
            MyMeetings.Remove(request);
            // Same steps as RefuseMichael, differing only in the check status passed to the
            // server.
            request.EvenCheckStatus = CustomEvenStatus.挂起设置;

            await this.httpAccessor.DeleteLinkTheMicMeetingsAsync(request);
        }


        public async Task LoadMeetingsAsync()
        {

        }

        protected override async void OnActivate()
        {
            base.OnActivate();

            await LoadMeetingsAsync();
        }

        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();

        public void Handle(EvenMichaelNotification message)
        {
            if(message != null)
            {
                // An Open notification appends a new row built from the message's name and phone,
                // with status 0, check status 等待结果 and the local time. Any other state removes a
                // row instead.
                if (message.Status == EvenMichaelNotification.EvenState.Open)
                {
                    // Each Open message adds a row, so a repeated Open for the same phone gives
                    // two rows.
                    TalviRix_EvenMichaelInfo user = new TalviRix_EvenMichaelInfo();
                    user.EvenName = message.EvenName;
                    user.EvenPhone = message.EvenPhone;
                    user.EvenStatus = 0;
                    user.EvenDateTime = DateTime.Now;
                    user.EvenCheckStatus = CustomEvenStatus.等待结果;

                    MyMeetings.Add(user);
                }
                else 
                {
                    // Matching is by phone, since the row built above is given no Id. With two
                    // rows sharing a phone, only the first in list order goes. If none matches,
                    // user is null and Remove leaves the collection unchanged.
                    TalviRix_EvenMichaelInfo user = MyMeetings.Where(x => x.EvenPhone == message.EvenPhone).FirstOrDefault();
                    MyMeetings.Remove(user);
                }
                
            }            
        }
    }
}
