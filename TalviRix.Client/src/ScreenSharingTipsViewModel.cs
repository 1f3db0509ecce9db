/*
 * Backs the screen-sharing tips window with a single stop action. BtnStopScreenSharing acts only
 * while the accessor reports sharing on. It then turns sharing off, closes the countdown view if
 * it is active, calls RestoreLiveBroadcast if one was set and closes itself. The view model is
 * subscribed to the event aggregator while it is active and unsubscribed on deactivation.
 */
using System;
using TalviRix.Client.Accessors;
using RENRILIO.Widgets;
using ManageLiteAV;
using TalviRix.Client.Views.LiveBroadcast.Countdown;
using Caliburn.Micro;
using NLog;

namespace TalviRix.Client
{
    public class ScreenSharingTipsViewModel : Screen
    {

        readonly IEventAggregator eventAggregator;
        readonly HttpAccessor httpAccessor;
        readonly TrtcAccessor trtcAccessor;
        readonly IWindowManager windowManager;


        public ScreenSharingTipsViewModel(TrtcAccessor trtcAccessor, IWindowManager windowManager,
            IEventAggregator eventAggregator, HttpAccessor httpAccessor, DataAccessor dataAccessor)
        {
            this.trtcAccessor = trtcAccessor;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.httpAccessor = httpAccessor;
        }

        public void BtnStopScreenSharing()
        {
            try
            {

                // When sharing is already off, the click does nothing and the window stays open.
                if (trtcAccessor.IsShareScreenOn == true)
                {
                    trtcAccessor.TurnShareScreenOff();

                    var timeCountDownViewModel = IoC.Get<TimeCountDownViewModel>();

                    if (timeCountDownViewModel.IsActive)
                    {                    
                        timeCountDownViewModel.TryClose();
                    }

                    RestoreLiveBroadcast?.Invoke();
                    TryClose();
                }
            } catch(Exception ex)
            {
                logger.Error(ex, "停止本地屏幕共享");
            }

        }

        /// <summary>
        /// Set by the code that opens this window; if it is left null, the stop path skips it.
        /// </summary>
        public Action RestoreLiveBroadcast;
        static readonly ILogger logger = NLog.LogManager.GetCurrentClassLogger();
        protected override void OnActivate()
        {
            try
            {
                base.OnActivate();
                // Subscribe runs after base.OnActivate; an error in either is logged and not
                // rethrown.
                eventAggregator.Subscribe(this);
            }
            catch(Exception ex)
            {
                logger.Error(ex,"本地屏幕共享OnActivate");
            }
           
        }

        protected override void OnDeactivate(bool close)
        {
            try
            {
                base.OnDeactivate(close);
                eventAggregator.Unsubscribe(this);
            }
            catch(Exception ex)
            {
                logger.Error(ex, "本地屏幕共享OnActivate");
            }
        }
    }
}
