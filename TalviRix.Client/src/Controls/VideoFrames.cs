using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using RENRILIO.Widgets;
using TalviRix.Client.Accessors;

namespace TalviRix.Client.Controls
{
    /// <summary>
    /// Shows the frames of a video host in an Image: set Host to the host (e.g. bound to the model's
    /// VideoHost) and its frames are drawn, as TrtcRenderMember draws them, into the Image's source.
    /// </summary>
    public static class VideoFrames
    {
        public static readonly DependencyProperty HostProperty = DependencyProperty.RegisterAttached(
            "Host", typeof(TXLiteAVVideoView), typeof(VideoFrames), new PropertyMetadata(null, OnHostChanged));

        public static TXLiteAVVideoView GetHost(Image image) => (TXLiteAVVideoView)image.GetValue(HostProperty);

        public static void SetHost(Image image, TXLiteAVVideoView value) => image.SetValue(HostProperty, value);

        /// <summary>
        /// Clears the image and draws the new host's frames into it, unless the host already has its
        /// own drawing; a host that was replaced no longer changes the image.
        /// </summary>
        private static void OnHostChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)d;
            image.Source = null;
            if (e.NewValue is TXLiteAVVideoView host && host.OnRenderVideoFrameAction == null)
            {
                new TrtcRenderMember((userId, type, source) => Execute.OnUIThread(() =>
                {
                    if (GetHost(image) == host) image.Source = source;
                })) { VideoHost = host }.StartDraw();
            }
        }
    }
}
