/*
 * Code-behind for a WPF user control whose constructor only builds the controls declared in the
 * matching XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TalviRix.Client
{
    /// <summary>
    /// EvenMichaelPersonnelView.xaml 的交互逻辑
    /// </summary>
    public partial class EvenMichaelPersonnelView : UserControl
    {
        public EvenMichaelPersonnelView()
        {
            InitializeComponent();
        }
    }
}
