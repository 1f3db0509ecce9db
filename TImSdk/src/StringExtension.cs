/*
 * Extension helpers for UTF-8 text. One decodes bytes from the system default encoding as UTF-8,
 * one round-trips a string through UTF-8, and one returns its UTF-8 bytes.
 */
using Newtonsoft.Json;
using System;
using System.Text;

namespace TImSdk
{
    public static class StringExtension
    {

        public static string GetUTF8String(this string str)
        {
            // Encoding.Default depends on the platform: it is UTF-8 on .NET Core and the ANSI code
            // page on .NET Framework, so the result varies by runtime.
            byte[] bytes = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(bytes);
        }



        /// <summary>
        /// c#字符串转utf8编码字符串
        /// </summary>
        /// <param name="unicodeString"></param>
        /// <returns></returns>
        public static string ToUTF8String(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            // Encoding and decoding with the same UTF-8 encoder returns well-formed text
            // unchanged; lone surrogates come back as the replacement character.
            Byte[] encodedBytes = utf8.GetBytes(unicodeString);
            return utf8.GetString(encodedBytes);
        }

        /// <summary>
        /// C#字符转byte[] ，utf8编码
        /// </summary>
        /// <param name="unicodeString"></param>
        /// <returns></returns>
        public static Byte[] ToUTF8Bytes(this string unicodeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            return utf8.GetBytes(unicodeString);
        }
          
    }
}
