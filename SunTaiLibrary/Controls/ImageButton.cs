/*
 * Shows an image as button content: setting Source builds the button's Content from the new image
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SunTaiLibrary.Controls
{
    /// <summary>
    /// A button that shows an image as its content.
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// Each change replaces Content with a new Image, so content set directly is overwritten,
        /// and null leaves an empty Image.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(ImageSource), typeof(ImageButton),
            new PropertyMetadata(null, (d, e) => ((ImageButton)d).Content = new Image { Source = (ImageSource)e.NewValue }));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
