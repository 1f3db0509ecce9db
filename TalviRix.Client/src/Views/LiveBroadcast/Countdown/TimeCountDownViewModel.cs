/*
 * Holds a countdown length in minutes and copies it into the countdown window's timeCountDown
 * field when Caliburn attaches that view; the window turns it into seconds on load. The copy
 * happens only at attach time, so a later change raises PropertyChanged but does not reach an
 * attached window.
 */
using Caliburn.Micro;
using System.ComponentModel;
using System.Diagnostics;

namespace TalviRix.Client.Views.LiveBroadcast.Countdown
{
    public class TimeCountDownViewModel : Screen
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _countDownTime;

        protected override void OnViewAttached(object view, object context)
        {
            if (view is TimeCountDownView countDownView)
            {
                countDownView.timeCountDown = CountDownTime;
            }

            base.OnViewAttached(view, context);
        }

        public int CountDownTime
        {
            get { return _countDownTime; }
            set
            {
                if (_countDownTime == value) return;
                _countDownTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CountDownTime)));
            }
        }
    }
}
