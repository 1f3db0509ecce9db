/*
 * Sends broadcast text to the current meeting's IM group and keeps a newest-first list of what was
 * sent. Entry holds the draft. Its setter also signals CanMessageSending, the guard of the send
 * action, so sending is enabled only while the draft is non-empty. The meeting is read from the
 * HTTP accessor each time it is needed.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using MeldaVex.DapperFramework;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.IMEntity;
using NLog;
using Screen = Caliburn.Micro.Screen;

namespace TalviRix.Client
{
    public class InformsViewModel : Screen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly HttpAccessor httpAccessor;
        private readonly WindowAccessor windowAccessor;

        private string _entry;

        public string Entry
        {
            get => _entry;
            set
            {
                if (string.Equals(_entry, value, StringComparison.Ordinal)) return;
                _entry = value;
                // Raising the guard notice on every edit keeps the send button's enabled state in
                // step, including the reset to an empty string after a send.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanMessageSending)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Entry)));
            }
        }

        public bool CanMessageSending => !string.IsNullOrEmpty(Entry);

        public async void MessageSending()
        {
            try
            {
                if (!string.IsNullOrEmpty(Entry))
                {
                    // The draft is copied before the await, so the text added to the list is the
                    // text sent even if Entry changes meanwhile.
                    var msg = Entry;
                    var sendMessageInfo =
                        new TalviRix_IM_GroupSystemMessage {GroupId = Meeting.IMGroupId, Content = msg};
                    await httpAccessor.GroupSystemNotificationAsync(sendMessageInfo);
                    // The item is inserted only after the server call returns, so a failed send
                    // adds no item and keeps the draft for another try. Index 0 puts the newest
                    // message on top.
                    Messages.Insert(0, new InformsItem {Message = msg});
                    Entry = "";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from reading the meeting, is logged and shown as a
                // toast, since an async void method has no caller that could catch it.
                logger.Error(ex);
                windowAccessor.Toast("发送失败");
            }
        }

        public BindableCollection<InformsItem> Messages { get; } = new BindableCollection<InformsItem>();

        public InformsViewModel(IEventAggregator eventAggregator, HttpAccessor httpAccessor,
            WindowAccessor windowAccessor)
        {
            this.eventAggregator = eventAggregator;
            this.httpAccessor = httpAccessor;
            this.windowAccessor = windowAccessor;
        }

        /// <summary>
        /// Read afresh from httpAccessor on each use, so a send targets whichever meeting the
        /// accessor holds at that moment.
        /// </summary>
        public TalviRix_Meeting Meeting => httpAccessor.Meeting;
        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();
    }
}
