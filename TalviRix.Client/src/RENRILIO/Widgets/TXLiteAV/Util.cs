using System.Text;

namespace RENRILIO.Widgets.TXLiteAV
{
    public static class Util
    {
        /// <summary>One char a byte, so a UTF-8 byte string goes back to its bytes unchanged.</summary>
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Gives the UTF-8 form of a string as a byte string: each char holds one UTF-8 byte.
        /// </summary>
        public static string UTF16To8(string str)
        {
            return Latin1.GetString(Encoding.UTF8.GetBytes(str ?? ""));
        }
    }
}
