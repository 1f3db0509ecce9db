/*
 * Code-behind for a page whose content comes entirely from its XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;



namespace Telratix.UI.GlobalStyles {
    /// <summary>
    /// TestPage.xaml 的交互逻辑
    /// </summary>
    public partial class TestPage : Page {

        public TestPage() {
            InitializeComponent();
         }

       
    }
}
