using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ObvoDex.Extensions
{
    public static class ObvoDexExtensions
    {
        /// <summary>
        /// Whether the size is not width x height.
        /// </summary>
        public static bool IsDifferentWith(this Size size, int width, int height)
        {
            return size.Width != width || size.Height != height;
        }

        public static bool IsZero(this int value)
        {
            return value == 0;
        }

        /// <summary>
        /// A copy of the bytes in unmanaged memory; the caller frees it with Marshal.FreeHGlobal.
        /// </summary>
        public static IntPtr ToIntPtr(this byte[] data)
        {
            var ptr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
            return ptr;
        }
    }
}
