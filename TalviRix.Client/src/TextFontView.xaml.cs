/*
 * Code-behind for the font selection window; the constructor just loads the controls declared in
 * its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// 文字字体选择窗口
    /// </summary>
    public partial class TextFontView : Window
    {
        public TextFontView()
        {
            InitializeComponent();
        }
    }
}
