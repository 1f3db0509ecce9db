/*
 * Code-behind for the MP3 music material view; the constructor only calls InitializeComponent to
 * build the XAML content.
 */
using ELab.Widgets;
using System.Windows;
using System.Windows.Controls;

namespace TalviRix.Client
{
    /// <summary>
    /// MusicMP3MaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class MusicMP3MaterialView : UserControl
    {
        public MusicMP3MaterialView()
        {
            InitializeComponent();
        }


    }
}
