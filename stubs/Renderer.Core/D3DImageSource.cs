// Stand-in for Renderer.Core's D3DImageSource (a Direct3D renderer that draws video frames into a WPF
// image): it draws each frame into a WriteableBitmap instead, with the members the client calls.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Renderer.Core
{
    /// <summary>Pixel layout of the frames handed to Render: 4 bytes a pixel.</summary>
    public enum FrameFormat
    {
        ARGB,
    }

    public class D3DImageSource : IDisposable
    {
        private WriteableBitmap bitmap;

        /// <summary>The image the frames are drawn into; null until the first SetupSurface.</summary>
        public ImageSource ImageSource => bitmap;

        /// <summary>Creates a width x height surface on the UI thread, replacing the previous one.</summary>
        public void SetupSurface(int width, int height, FrameFormat format)
        {
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            bitmap = dispatcher.Invoke(() => new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null));
        }

        /// <summary>Copies one frame (width x height x 4 bytes at buffer) into the surface; call it on the UI thread.</summary>
        public void Render(IntPtr buffer)
        {
            var bmp = bitmap;
            if (bmp == null || buffer == IntPtr.Zero) return;
            int stride = bmp.PixelWidth * 4;
            bmp.WritePixels(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight), buffer, stride * bmp.PixelHeight, stride);
        }

        public void Dispose()
        {
            bitmap = null;
        }
    }
}
