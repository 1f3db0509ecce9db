/*
 * Copies a managed byte array into newly allocated unmanaged memory, so it can be passed to native
 * code as a pointer.
 */
namespace TImSdk
{

    using System;
    using System.Runtime.InteropServices;

    public static class ByteExtension
    {
        /// <summary>
        /// byte[]转换为IntPtr
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static IntPtr BytesToIntPtr(this byte[] bytes)
        {
            int length = bytes.Length;
            // This memory is outside the garbage collector, so the caller owns the returned
            // pointer and must free it with Marshal.FreeHGlobal.
            IntPtr ptr = Marshal.AllocHGlobal(length);
            Marshal.Copy(bytes, 0, ptr, length);

            return ptr;
        }

    }
}
