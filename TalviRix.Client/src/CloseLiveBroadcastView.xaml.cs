/*
 * Window code-behind that lets the user move the window by pressing the left mouse button wherever
 * MouseDown is wired.
 */
using System.Windows;
using System.Windows.Input;

namespace TalviRix.Client
{
    /// <summary>
    /// CloseLiveBroadcastView.xaml 的交互逻辑
    /// </summary>
    public partial class CloseLiveBroadcastView : Window
    {
        public CloseLiveBroadcastView()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is down, which is why the check above
                // comes first.
                this.DragMove();
            }
        }
    }
}
