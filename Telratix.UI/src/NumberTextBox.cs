using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telratix.UI
{
    /// <summary>
    /// 仅能输入数字的文本框
    /// </summary>
    public class NumberTextBox : TextBox
    {

        public static readonly DependencyProperty MaxCharProperty;

        public static readonly DependencyProperty MaxValueProperty;

        public static readonly DependencyProperty MinValueProperty;

        static NumberTextBox()
        {
            // Defaults: MaxChar 0 means no length limit, and MaxValue/MinValue span the whole
            // double range, so nothing is clamped until they are set.
            MaxCharProperty = DependencyProperty.Register("MaxChar", typeof(int), typeof(NumberTextBox), new PropertyMetadata(0));
            MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(NumberTextBox), new FrameworkPropertyMetadata(Double.MaxValue));
            MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(NumberTextBox), new FrameworkPropertyMetadata(Double.MinValue));
            TextBox.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberTextBox), new FrameworkPropertyMetadata(typeof(NumberTextBox)));
        }

        public NumberTextBox()
        {
            // Pasting is a routed event on DataObject, so it is attached with AddHandler; pasted
            // text does not go through PreviewTextInput and needs its own check.
            AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(TextBox_PastingEvent));
            PreviewTextInput += new TextCompositionEventHandler(TextBox_PreviewTextInput);
            TextChanged += new TextChangedEventHandler(NumberOnlyTextBox_TextChanged);
            LostFocus += (s, e) => NumberOnlyTextBox_TextChanged(s, null);
        }

        /// <summary>
        /// Clamps the text to MaxValue after every change, e.g. with MaxValue 100, "150" becomes
        /// "100". Setting Text raises TextChanged again, and the second pass finds the value in
        /// range. MinValue is applied only while the box is not focused (and again when it loses
        /// focus), since the "1" of "15" is below a MinValue of 10 while the user is still typing.
        /// Text that parses as neither int nor double is left alone.
        /// </summary>
        private void NumberOnlyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                int intValue = -1;
                // Whole numbers are tried as Int32 first; decimals and values beyond int range
                // fall through to the double parse.
                if (Int32.TryParse(this.Text, out intValue))
                {
                    if (intValue > MaxValue)
                    {
                        this.Text = MaxValue.ToString();
                    }
                    else if (intValue < MinValue && !IsFocused)
                    {
                        this.Text = MinValue.ToString();
                    }
                }
                else
                {
                    double doubleValue = 0;
                    if (Double.TryParse(this.Text, out doubleValue))
                    {
                        if (doubleValue > MaxValue)
                        {
                            this.Text = MaxValue.ToString();
                        }
                        else if (doubleValue < MinValue && !IsFocused)
                        {
                            this.Text = MinValue.ToString();
                        }
                    }
                }
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // Non-text data yields null, which IsNumber rejects.
            string text = e.Data.GetData(DataFormats.Text) as String;
            e.Handled = !IsNumber(text);

            base.OnDrop(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            string text = e.Data.GetData(DataFormats.Text) as String;
            if (!IsNumber(text))
            {
                e.Handled = true;
                // None shows the no-drop cursor for text that is not a non-negative number.
                e.Effects = DragDropEffects.None;
            }

            base.OnDragOver(e);
        }
        /// <summary>
        /// 允许输入的最大字数
        /// </summary>
        [Description("Maximized allowed character in this control")]
        public int MaxChar
        {
            get { return (int)GetValue(MaxCharProperty); }
            set { SetValue(MaxCharProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }


        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks the text as it would read with the new characters in place of the selection at
            // the caret, e.g. "12" with "." typed at the end gives "12.", which parses as a double.
            // A leading "-" never passes, so negative values cannot be typed.
            string text = this.Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
            e.Handled = !IsNumber(text);

            if (MaxChar != 0)
            {
                if (text.Length > MaxChar)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewTextInput(e);
        }

        private void TextBox_PastingEvent(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(DataFormats.Text) as String;
            if (!IsNumber(text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// True only for non-empty text that parses as an int or double and is zero or more; null,
        /// empty and whitespace-only text give false. Parsing uses the current culture.
        /// </summary>
        protected virtual bool IsNumber(string text)
        {
            var trimmed = text == null ? null : text.Trim();
            bool result = false;
            if (!string.IsNullOrEmpty(trimmed))
            {
                int intValue = -1;
                if (Int32.TryParse(text, out intValue))
                {
                    if (intValue >= 0) result = true;
                }
                else
                {
                    double doubleValue = 0;
                    if (Double.TryParse(text, out doubleValue))
                    {
                        if (doubleValue >= 0) result = true;
                    }
                }
            }
            return result;
        }
    }
}
