// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell), which no registry
// serves: ShellFile.FromFilePath(path).Thumbnail.ExtraLargeBitmap, made with System.Drawing, and Dispose.
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Thumbnail = new ShellThumbnail(path);
        }

        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("The file does not exist.", path);
            return new ShellFile(path);
        }

        public ShellThumbnail Thumbnail { get; }

        /// <summary>The shell item is released; here it holds nothing native.</summary>
        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        private const int ExtraLargeSize = 256;
        private readonly string path;

        internal ShellThumbnail(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The picture scaled to fit 256x256 for an image file, else the file's associated icon.
        /// </summary>
        public Bitmap ExtraLargeBitmap
        {
            get
            {
                Image image;
                try
                {
                    image = Image.FromFile(path);
                }
                catch (OutOfMemoryException)
                {
                    using (var icon = Icon.ExtractAssociatedIcon(path))
                        return icon.ToBitmap();
                }
                using (image)
                {
                    double scale = Math.Min(1.0, Math.Min((double)ExtraLargeSize / image.Width, (double)ExtraLargeSize / image.Height));
                    return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                }
            }
        }
    }
}
