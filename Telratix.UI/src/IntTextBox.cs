using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telratix.UI {
	public class IntTextBox : TextBox {

		public static readonly DependencyProperty MaxCharProperty;
		public static readonly DependencyProperty MaxValueProperty;
		public static readonly DependencyProperty MinValueProperty;

		static IntTextBox() {
			MaxCharProperty = DependencyProperty.Register("MaxChar", typeof(int), typeof(IntTextBox), new PropertyMetadata(0));
			MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(IntTextBox), new FrameworkPropertyMetadata(double.MaxValue));
			MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(IntTextBox), new FrameworkPropertyMetadata(double.MinValue));


			DefaultStyleKeyProperty.OverrideMetadata(typeof(IntTextBox), new FrameworkPropertyMetadata(typeof(IntTextBox)));
		}



		public IntTextBox() {
			// Pasting skips PreviewTextInput, so pasted text is checked here as well.
			this.AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(TextBox_PastingEvent));
			this.PreviewTextInput += TextBox_PreviewTextInput;

			this.TextChanged += NumberOnlyTextBox_TextChanged;
			this.LostFocus += (s, e) => NumberOnlyTextBox_TextChanged(s, null);
		}

		/// <summary>
		/// Clamps to MaxValue after every change. For example, with MaxValue 500, "9999" becomes
		/// "500". That assignment raises TextChanged again, but the new value is within range, so
		/// nothing changes on the second pass. MinValue is applied only while the box is not focused
		/// (and again when it loses focus), since the "1" of "15" is below a MinValue of 10 while
		/// the user is still typing.
		/// </summary>
		private void NumberOnlyTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			if (!string.IsNullOrEmpty(Text)) {
				int intValue = -1;
				double doubleValue = 0;
				if (Int32.TryParse(Text, out intValue)) {
					if (intValue > MaxValue) {
						Text = MaxValue.ToString();
					} else if (intValue < MinValue && !IsFocused) {
						Text = MinValue.ToString();
					}
				} else {
					// Text beyond Int32 range still parses as a double, so it is compared with the
					// limits too.
					if (Double.TryParse(Text, out doubleValue)) {
						if (doubleValue > MaxValue) {
							Text = MaxValue.ToString();
						} else if (doubleValue < MinValue && !IsFocused) {
							Text = MinValue.ToString();
						}
					}
				}
			}
		}

		protected override void OnDrop(DragEventArgs e) {
			string text = e.Data.GetData(DataFormats.Text) as string;
			e.Handled = !IsNumber(text);
			base.OnDrop(e);
		}

		protected override void OnDragOver(DragEventArgs e) {
			string text = e.Data.GetData(DataFormats.Text) as string;
			if (!IsNumber(text)) {
				e.Handled = true;
				e.Effects = DragDropEffects.None;
			}
			base.OnDragOver(e);
		}
		[Description("Maximized allowed character in this control")]
		public int MaxChar {

			get {
				return (int)GetValue(MaxCharProperty);
			}
			set {
				SetValue(MaxCharProperty,value);
			}
		}
		public double MaxValue {
			get { return (double)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}
		public double MinValue {
			get { return (double)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}

		private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
			// Tests the text as it would read with the input in place of the selection at the caret,
			// so a "0" or "-" that would make the value zero or negative is refused.
			string text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
			e.Handled = !IsNumber(text);
			// MaxChar of 0 means no length limit. Otherwise input that would make the text longer
			// than MaxChar characters is refused.
			if (MaxChar != 0) {
				if (text.Length > MaxChar) {
					e.Handled = true;
				}
			}
			base.OnPreviewTextInput(e);
		}

		private void TextBox_PastingEvent(object sender, DataObjectPastingEventArgs e) {
			string text = e.DataObject.GetData(DataFormats.Text) as string;
			if (!IsNumber(text)) {
				e.Handled = true;
			}
		}


		/// <summary>
		/// Accepts only text that parses as an Int32 greater than zero. Null, empty,
		/// whitespace-only, zero, negative and out-of-range text are all rejected.
		/// </summary>
		protected virtual bool IsNumber(string text) {//校验输入是否为数字
			if (text == null) return false;
			string newText = text.Trim();
			bool result = false;
			if (!string.IsNullOrEmpty(newText)) {
				int intValue = -1;
				if (Int32.TryParse(text, out intValue)) {
					if (intValue > 0) result = true;
				}
			}
			return result;
		}
	}
}
