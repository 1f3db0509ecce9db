using System.IO;
using System.Threading.Tasks;

namespace TheRx
{
    public static class LocalHelper
    {
        /// <summary>
        /// Copies the file, replacing destFile if it exists.
        /// </summary>
        public static async Task CopyToAsync(string sourceFile, string destFile)
        {
            // Both streams use asynchronous I/O with 81920-byte buffers. The destination is locked
            // during the copy and truncated if it already exists.
            using (var source = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true))
            using (var dest = new FileStream(destFile, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
            {
                await source.CopyToAsync(dest);
            }
        }
    }
}
