/*
 * Runs a countdown shown as two-digit minutes and seconds, ticking once a second on the UI
 * dispatcher. The text turns green, then yellow, then red as time runs down, and entering red also
 * starts a swing animation. At zero the timer stops and two further animations start. The minute
 * count must be in timeCountDown before the window loads, because Loaded converts it to seconds.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TalviRix.Client.Views.LiveBroadcast.Countdown
{
    public partial class TimeCountDownView : Window
    {
         private System.Windows.Threading.DispatcherTimer Timer;//计数器记时器
         /// <summary>
         /// Length in minutes. It is read once in Window_Loaded, so later changes have no effect.
         /// </summary>
         public int timeCountDown;
         /// <summary>
         /// The three Shown flags make each colour change run only once. They are never reset, so
         /// each colour band is entered at most once per window.
         /// </summary>
         int time = 900; Storyboard swingStoryboard = null; Storyboard min_storyboard = null; Storyboard sends_storyboard = null; bool greenShown = false; 
        bool yellowShown = false; bool redShown = false;

        public TimeCountDownView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            time = 60 * timeCountDown;
            Timer = new System.Windows.Threading.DispatcherTimer();
            Timer.Interval = new System.TimeSpan(0, 0, 1);
            Timer.Tick += new System.EventHandler(Timer_tick);
            
            Timer.Start();
            // These lookups come after Start but still precede the first Tick, which fires on this
            // dispatcher a second after this handler returns.
            swingStoryboard = this.FindResource("OnLoaded") as Storyboard;//绕Z轴摆动
            min_storyboard = this.FindResource("OnLoadedMin") as Storyboard;
            sends_storyboard = this.FindResource("OnLoadedSen") as Storyboard;
        }

        void Timer_tick(object sender, System.EventArgs e)
        {
            // The band is picked from the value before the decrement: 300 and up is green, 121 to
            // 299 is yellow, and 1 to 119 is red. A value of 120 matches no branch and keeps the
            // previous colour.
            if (time > 0)
            {
                if (time >= 300)
                {
                    if (!greenShown)
                    {
                        tbTimeMin.Foreground = Brushes.Green;//五分钟以上绿色
                        tbTimeSends.Foreground = Brushes.Green;
                        tbThe_colon.Foreground = Brushes.Green;
                        greenShown = true;
                    }
                }
                else if (time > 120 && time < 300)
                {
                    if (!yellowShown)
                    {
                        tbTimeMin.Foreground = Brushes.Yellow;//五分钟黄色
                        tbTimeSends.Foreground = Brushes.Yellow;
                        tbThe_colon.Foreground = Brushes.Yellow;
                        yellowShown = true;
                    }
                }
                else if (time > 0 && time < 120)
                {
                   if (!redShown)
                    {
                        tbTimeMin.Foreground = Brushes.Red;//两分钟红色低头
                        tbTimeSends.Foreground = Brushes.Red;
                        tbThe_colon.Foreground = Brushes.Red;
                        redShown = true;
                        swingStoryboard.Begin();
                    }
                }
               
                time--;
                // Each format uses only one of its two arguments. For time 125, the decrement
                // gives 124, which shows as "02" and "04".
                tbTimeMin.Text = string.Format("{0:d2}", time / 60, time % 60);
                tbTimeSends.Text = string.Format("{1:d2}", time / 60, time % 60);
            }
            else
            {
                swingStoryboard.Pause();
                Timer.Stop();
                swingStoryboard.Resume();
                
                min_storyboard.Begin();//时间为0摔碎
                sends_storyboard.Begin();
            }
        }

        /// <summary>
        /// Stopping here keeps the timer from firing after the window has closed.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            Timer.Stop();
        }
    }
}
