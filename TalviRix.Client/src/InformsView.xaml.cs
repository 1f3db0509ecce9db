/*
 * Code-behind for a broadcast panel, where pressing Enter in the text box acts like clicking the
 * send button.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TalviRix.Client
{
    /// <summary>
    /// 播报界面
    /// </summary>
    public partial class InformsView : UserControl
    {
        public InformsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 回车发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendTxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Checking IsEnabled first means Enter does nothing while the button is disabled,
                // so the same enabling rule applies as for a mouse click.
                if (MessageSending.IsEnabled)
                {
                    // Raising ClickEvent runs whatever listens to the button's Click event,
                    // without a real click.
                    MessageSending.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
            }
        }

       
    }


}
