using System.Windows.Forms;

namespace ObvoDex.Widgets
{
    public static class FileHelper
    {
        /// <summary>
        /// Lets the user pick a folder; false, with folder null, when the dialog is cancelled.
        /// </summary>
        public static bool FolderBrowserDialog(out string folder)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                var ok = dialog.ShowDialog() == DialogResult.OK;
                folder = ok ? dialog.SelectedPath : null;
                return ok;
            }
        }
    }
}
