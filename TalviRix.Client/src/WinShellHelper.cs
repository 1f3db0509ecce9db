/*
 * Turns the Windows shell's extra-large thumbnail for a file into a WPF BitmapImage. The ShellFile
 * and the bitmap are both disposed when the method returns, after ImageHelper.FromBitmap has
 * produced its result.
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Shell;
using ObvoDex.Widgets;

namespace TalviRix.Client
{
    public static class WinShellHelper
    {
        public static BitmapImage GetThumbnailByPath(string filePath)
        {
            using (ShellFile shellFile = ShellFile.FromFilePath(filePath))
            using (Bitmap bitmap = shellFile.Thumbnail.ExtraLargeBitmap)
            {
                return ImageHelper.FromBitmap(bitmap);
            }
        }
    }
}
