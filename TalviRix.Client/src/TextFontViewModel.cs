/*
 * Backs a dialog that picks the text, size, colour and font family for drawn text. Callers can
 * pre-fill Text, Size, Family and Color, directly or through QuickSet. On each activation,
 * TryLoadData lists the families from FontFamilyExtension.GetChineseFontFamilies and every named
 * WPF brush. It then selects the entries matching Family and Color, falling back to the first of
 * each. Submit validates the selections, copies them back into Color and Family, then asks the
 * SubmitContinue delegate and closes only when it returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using ELab.Widgets;
using NLog;
using Screen = Caliburn.Micro.Screen;

namespace TalviRix.Client
{
    public class TextFontViewModel : Screen, IWidgetScreen
    {
        private readonly WindowAccessor windowAccessor;
        private Func<Task<bool>> _toSubmit;

        public TextFontViewModel(WindowAccessor windowAccessor)
        {
            this.windowAccessor = windowAccessor;
        }

        public Func<Task<bool>> SubmitContinue
        {
            get => _toSubmit;
            set
            {
                if (Equals(SubmitContinue, value)) return;
                _toSubmit = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubmitContinue)));
            }
        }

        private string _text;

        /// <summary>
        /// 要绘制的文本
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        /// <summary>
        /// Starts at 20, which is also one of the AllFontSize choices.
        /// </summary>
        private double _size = 20;

        /// <summary>
        /// 文本大小
        /// </summary>
        public double Size
        {
            get => _size;
            set
            {
                if (_size == value) return;
                _size = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Size)));
            }
        }

        /// <summary>
        /// TryLoadData preselects the named brush whose colour equals this value, the White brush
        /// by default.
        /// </summary>
        private Color _color = Colors.White;

        /// <summary>
        /// 字体颜色
        /// </summary>
        public Color Color
        {
            get => _color;
            set
            {
                if (Color.Equals(_color, value)) return;
                _color = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Color)));
            }
        }

        /// <summary>
        /// Holds a FontFamily.Source string. While it is null or matches nothing, TryLoadData falls
        /// back to the first listed family.
        /// </summary>
        private string _family;

        /// <summary>
        /// 文本字体
        /// </summary>
        public string Family
        {
            get => _family;
            set
            {
                if (string.Equals(_family, value, StringComparison.Ordinal)) return;
                _family = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Family)));
            }
        }

        private IReadOnlyDictionary<string, FontFamily> _fontFamilies;

        public IReadOnlyDictionary<string, FontFamily> Families
        {
            get => _fontFamilies;
            private set
            {
                if (Equals(Families, value)) return;
                _fontFamilies = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Families)));
            }
        }

        private KeyValuePair<string, FontFamily>? _fontFamily;

        public KeyValuePair<string, FontFamily>? SelectedFamily
        {
            get => _fontFamily;
            set
            {
                // KeyValuePair compares by its key and family fields, so choosing the same pair
                // again raises no notice.
                if (EqualityComparer<KeyValuePair<string, FontFamily>?>.Default.Equals(SelectedFamily, value)) return;
                _fontFamily = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedFamily)));
            }
        }

        private SolidColorBrush _solidColorBrush;

        public SolidColorBrush SelectedBrush
        {
            get => _solidColorBrush;
            set
            {
                if (Equals(_solidColorBrush, value)) return;
                _solidColorBrush = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedBrush)));
            }
        }

        public BindableCollection<SolidColorBrush> Brushes { get; } = new BindableCollection<SolidColorBrush>();

        /// <summary>
        /// Preset sizes offered by the view, ascending from 9 to 1280. Size may still hold a value
        /// outside this list, for example one set through QuickSet.
        /// </summary>
        public double[] AllFontSize { get; } = new double[]
        {
            9, 12, 16, 20, 24, 26, 28, 36, 48, 72, 96, 124, 196, 256, 320, 480, 512, 640, 960, 1280
        };

        /// <summary>
        /// Runs on each activation; Families and Brushes are filled afresh each time.
        /// </summary>
        private void TryLoadData()
        {
            try
            {
                Families = FontFamilyExtension.GetChineseFontFamilies();
                // KeyValuePair is a struct, so FirstOrDefault returns a pair with a null Value
                // when nothing matches; the null test on the next line detects that case.
                var fontFamily = Families.FirstOrDefault(dd => dd.Value.Source == Family);
                SelectedFamily = fontFamily.Value == null ? Families.FirstOrDefault() : fontFamily;

                // Reflection over the static properties of the Brushes class collects every named
                // brush, and OfType keeps only SolidColorBrush values.
                var brushes = typeof(Brushes).GetProperties().Select(p => p.GetValue(null)).OfType<SolidColorBrush>();
                Brushes.Clear();
                Brushes.AddRange(brushes);
                // Matches by colour value, so a colour set through QuickSet as 255, 0, 0 selects
                // the Red brush. A colour with no named brush falls back to the first brush in the
                // list.
                var brush = Brushes.FirstOrDefault(dd => dd.Color == Color);
                SelectedBrush = brush == null ? Brushes.FirstOrDefault() : brush;
            }
            catch (Exception e)
            {
                // A load failure is only logged. The dialog still opens, and ValidateSubmit later
                // rejects any selection left missing.
                logger.Error(e);
            }
        }

        /// <summary>
        /// Throws ValidateException with a message for the user at the first failing check, and
        /// Submit turns that message into a toast.
        /// </summary>
        private void ValidateSubmit()
        {
            // SelectedFamily?.Value reads the pair's FontFamily, so both no selection and a
            // default pair from an empty dictionary fail here.
            if (SelectedFamily?.Value == null) throw new ValidateException("请选择正确的字体");
            if (SelectedBrush == null) throw new ValidateException("请选择正确的文本颜色");
            // Zero or a negative size is rejected, while any positive size passes, even one not in
            // AllFontSize.
            if (Size <= 0) throw new ValidateException("请选择正确的文本大小");
        }

        /// <summary>
        /// 提交输入数据
        /// </summary>
        /// <returns></returns>
        public async Task Submit()
        {
            try
            {
                ValidateSubmit();

                // The selections are copied only after validation passes, so a rejected submit
                // keeps the earlier values. They are copied before SubmitContinue runs, so the
                // delegate reads the chosen colour and family.
                Color = SelectedBrush.Color;
                Family = SelectedFamily.Value.Value.Source;

                // False from the delegate keeps the dialog open, with the copied values already
                // applied.
                if (!await SubmitContinue?.Invoke()) return;

                TryClose();
            }
            catch (Exception ex)
            {
                // Validation errors and delegate errors both appear as a toast showing the
                // exception's message, and the dialog stays open.
                windowAccessor.Toast(ex.Message);
            }
        }

        /// <summary>
        /// 快速设置内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontFamily"></param>
        /// <param name="fontColor"></param>
        public void QuickSet(string text, double fontSize, string fontFamily, Color fontColor)
        {
            // Only stores the values. The family and brush lists pick them up at the next
            // activation through TryLoadData, so this must be called before the dialog is shown
            // for the preselection to follow it.
            Text = text;
            Size = fontSize;
            Family = fontFamily;
            Color = fontColor;
        }

        /// <summary>
        /// 快速设置内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fontSize"></param>
        /// <param name="fontFamily"></param>
        /// <param name="fontColorRed"></param>
        /// <param name="fontColorGreen"></param>
        /// <param name="fontColorBlue"></param>
        public void QuickSet(string text, double fontSize, string fontFamily, byte fontColorRed, byte fontColorGreen,
            byte fontColorBlue)
        {
            // FromRgb gives an opaque colour with alpha 255, so 255, 255, 255 equals the default
            // White.
            var fontColor = Color.FromRgb(fontColorRed, fontColorGreen, fontColorBlue);
            QuickSet(text, fontSize, fontFamily, fontColor);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            TryLoadData();
        }

        private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();
    }
}
