using System.Windows;

namespace Telratix.UI.Dialog
{
    /// <summary>
    /// DewWindow shown as a dialog: sized to its content, centred on its owner, not resizable
    /// (so DewWindow hides the minimize and maximize buttons) and kept out of the taskbar.
    /// Subclasses answer keys through DewWindow.KeyPressed.
    /// </summary>
    public class DewDialogWindow : DewWindow
    {
        public DewDialogWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
