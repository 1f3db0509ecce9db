/*
 * Shows a title and a description and reports the user's choice through Result: the Yes button or
 * Return sets OK, the No button or Escape sets CANCEL, and each of these closes the window. Result
 * is reset to CANCEL when the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telratix.UI.Dialog {
    /// <summary>
    /// ConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial  class ConfirmDialog : DewDialogWindow {
        public ConfirmDialog(string Title, string Desc) {
            InitializeComponent();
            this.Title = Title;
            DescView.Text = Desc;
            this.Loaded += ConfirmDialog_Loaded;
        }

        /// <summary>
        /// Both click handlers ignore their sender and args, so passing null for them is harmless
        /// here.
        /// </summary>
        public override void KeyPressed(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                NoButton_Click(null, null);
            }
            if (e.Key == Key.Return) {
                YesButton_Click(null, null);
            }
        }



        public CustomResult Result {

            get;
            set;
        }

        private void ConfirmDialog_KeyUp() {


        }

        /// <summary>
        /// Once loaded, closing the window by any path other than Yes leaves Result at CANCEL.
        /// </summary>
        private void ConfirmDialog_Loaded(object sender, RoutedEventArgs e) {
            Result = CustomResult.CANCEL;

        }

        private void YesButton_Click(object sender, RoutedEventArgs e) {
            Result = CustomResult.OK;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e) {
            Result = CustomResult.CANCEL;
            this.Close();
        }
        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
        }
    }
}
