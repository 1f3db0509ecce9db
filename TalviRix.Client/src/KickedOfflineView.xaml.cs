/*
 * Code-behind for the kicked-offline window; it only loads the XAML-defined layout.
 */
namespace TalviRix.Client;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// KickedOfflineView.xaml 的交互逻辑
/// </summary>
public partial class KickedOfflineView : Window
{
    public KickedOfflineView()
    {
        InitializeComponent();
    }
}
