/*
 * Adds to NumberTextBox a TextValid flag, false by default, that each TextChanged sets to whether
 * the text is non-empty; whitespace counts as non-empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telratix.UI {
	/// <summary>
	/// 带有校验的数字文本框
	/// </summary>
    public class ValidNumberTextBox : NumberTextBox  {
        #region 字段

		public static readonly DependencyProperty TextValidProperty;

		static ValidNumberTextBox() {
			TextValidProperty = DependencyProperty.Register("TextValid", typeof(bool), typeof(ValidNumberTextBox), new PropertyMetadata(false));
			TextBox.DefaultStyleKeyProperty.OverrideMetadata(typeof(ValidNumberTextBox), new FrameworkPropertyMetadata(typeof(ValidNumberTextBox)));
		}

        public ValidNumberTextBox() {
			// Runs after the base class's own TextChanged handler, which is subscribed first; if
			// that handler clamps Text, the change raises TextChanged again and the flag follows.
			TextChanged += new TextChangedEventHandler(NumberOnlyTextBox_TextChanged);

		}

		private void NumberOnlyTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			if (!string.IsNullOrEmpty(this.Text)) TextValid = true; else TextValid = false;
		}

		public bool TextValid {
			get { return (bool)GetValue(TextValidProperty); }
			set { SetValue(TextValidProperty, value); }
		}

		#endregion
	}
}
