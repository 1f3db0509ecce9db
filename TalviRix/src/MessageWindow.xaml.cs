/*
 * Shows a short message that closes on its own. Show(string) puts the text in TbxMessage, resets
 * the tick count and starts a one-second timer. Once tickCount reaches waitTime (2 ticks, so about
 * two seconds), or on any mouse press, HideSelf clears the text, stops the timer and closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TalviRix
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        private int waitTime = 2;
        private int tickCount;
        private DispatcherTimer timerClose;

        public MessageWindow()
        {
            InitializeComponent();

            timerClose = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timerClose.Tick += (sender, e) =>
            {
                tickCount++;
                // With waitTime 2 the first tick sets tickCount to 1 and the second sets it to 2,
                // which triggers HideSelf.
                if (tickCount >= waitTime)
                    HideSelf();
            };
        }

        public void Show(string message)
        {
            TbxMessage.Text = message;
            // Resetting here restarts the countdown at zero for each message.
            tickCount = 0;

            // Calls the parameterless Window.Show, since this overload takes a string.
            Show();
            timerClose.Start();
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HideSelf();
        }

        private void HideSelf()
        {
            TbxMessage.Text = string.Empty;

            timerClose.Stop();
            // A closed WPF window cannot be shown again, so a new MessageWindow is needed for each
            // later message.
            Close();
        }
    }
}
