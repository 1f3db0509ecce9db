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
            ShellFile shellFile = ShellFile.FromFilePath(filePath);
            Bitmap bitmap = shellFile.Thumbnail.ExtraLargeBitmap;
           
            BitmapImage image = ImageHelper.FromBitmap(bitmap);
            return image;
        }
    }
}
