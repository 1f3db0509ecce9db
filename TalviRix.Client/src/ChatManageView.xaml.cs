/*
 * Code-behind for the chat management view; its constructor only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// ChatManageView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatManageView : UserControl
    {
        public ChatManageView()
        {
            InitializeComponent();
        }
    }
}
