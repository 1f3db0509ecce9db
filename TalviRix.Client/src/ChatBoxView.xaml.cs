/*
 * Code-behind for the chat box user control; its constructor only loads the XAML layout.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace TalviRix.Client
{
    /// <summary>
    /// ChatBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatBoxView : UserControl
    {
        public ChatBoxView()
        {
            InitializeComponent();
        }
    }
}
