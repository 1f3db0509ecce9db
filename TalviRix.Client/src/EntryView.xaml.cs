/*
 * Code-behind for a WPF window whose constructor loads the controls declared in its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// EntryView.xaml 的交互逻辑
    /// </summary>
    public partial class EntryView : Window
    {
        public EntryView()
        {
            InitializeComponent();
        }
    }
}
