/*
 * Window code-behind whose constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;

namespace TalviRix.Client.Views.Director
{
    public partial class SelectDirectorTemplateView : Window
    {
        public SelectDirectorTemplateView()
        {
            InitializeComponent();
        }
    }
}
