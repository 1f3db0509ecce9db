/*
 * Application-wide window and dialog helper built on Caliburn's WindowManager and registered as a
 * single instance in the container. It adds toasts, message boxes, and file and folder pickers.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Microsoft.Win32;
using ObvoDex.Widgets;

namespace TalviRix.Client
{
    public class WindowAccessor : WindowManager
    {
        private string last_FolderBrowserDialog = null;


        /// <summary>
        /// The toast window is created on the UI thread, so this can be called from any thread.
        /// </summary>
        public void Toast(string message, string caption = "")
        {
            Execute.OnUIThread(() =>
            {
                MessageWindow messageWindow = new MessageWindow { Title = caption };
                messageWindow.Show(message);
            });
        }

        /// <summary>
        /// The message box blocks until it is closed, and the returned task is already complete, so
        /// the async signature adds no waiting.
        /// </summary>
        public Task AlertAsync(string messageBoxText, string caption = "", MessageBoxImage image = MessageBoxImage.None)
        {
            MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK, image);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true only when OK is pressed; closing the box counts as Cancel and returns
        /// false.
        /// </summary>
        public Task<bool> ConfirmAsync(string messageBoxText, string caption = "", MessageBoxImage image = MessageBoxImage.None)
        {
            MessageBoxResult result = MessageBox.Show(messageBoxText, caption, MessageBoxButton.OKCancel, image);
            return Task.FromResult(result == MessageBoxResult.OK);
        }

        /// <summary>
        /// Returns the chosen paths, or an empty array (never null) when the dialog is cancelled.
        /// An empty filter shows all files.
        /// </summary>
        public string[] OpenFileDialog(string filter = "", bool multiSelect = false)
        {
            string[] selectedFileNames = null;
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = multiSelect,
            };

            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                selectedFileNames = dialog.FileNames;
            }

            return selectedFileNames ?? new string[0];
        }

        public string[] OpenPictureFilesDialog(bool multiSelect = false)
        {
            // The text before the bar is the label shown in the dialog; the part after it lists
            // the BMP, JPG, GIF and PNG patterns.
            string filter = "图片格式|*.BMP;*.JPG;*.GIF;*.PNG";
            return OpenFileDialog(filter, multiSelect);
        }

        /// <summary>
        /// Delegates to FileHelper and passes its result and folder through unchanged.
        /// </summary>
        public bool FolderBrowserDialog(out string folder)
        {
            return FileHelper.FolderBrowserDialog(out folder);
        }
    }
}
