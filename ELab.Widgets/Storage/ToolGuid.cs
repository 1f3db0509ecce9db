using System;

namespace ELab.Widgets.Storage
{
    public static class ToolGuid
    {
        /// <summary>
        /// A new Guid folded into 16 lower-case hex digits.
        /// </summary>
        public static string GuidTo16String()
        {
            var bytes = Guid.NewGuid().ToByteArray();
            return (BitConverter.ToUInt64(bytes, 0) ^ BitConverter.ToUInt64(bytes, 8)).ToString("x16");
        }
    }
}
