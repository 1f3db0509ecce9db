/*
 * Static helpers that load a JSON file into a typed object and convert text between UTF-8 and the
 * system default encoding. GetConfigSetting reads the file through GetJsonString and deserializes
 * it with Json.NET. A missing file, empty content or any exception is written to the console and
 * yields null instead of being thrown, so callers must check for null.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace TImSdk
{
    /// <summary>
    /// 工具函数
    /// </summary>
    public  class Tools
    {

        /// <summary>
        ///  获取配置项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonPath"> 地址</param>
        /// <returns> 返回配置项数据</returns>
        public static T  GetConfigSetting< T>(string jsonPath) where T : class
        {
            try
            {
                var  json     = GetJsonString(jsonPath);
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }
                Console.Write($"Tools.GetConfigSetting 地址:{jsonPath}不存在.....") ;
                return default(T);
            }
            catch (Exception e)
            {
                Console.Write("GetSdkConfig:" + e.Message);
                return default(T);
            }
        }

        private static string GetJsonString(string jsonPath)
        {
            // A missing path gives an empty string rather than an exception, and GetConfigSetting
            // treats that as not found.
            if (File.Exists(jsonPath))
            {
                using (StreamReader reader = new StreamReader(jsonPath))
                {
                    return reader.ReadToEnd();
                }
            }
            else
            {
                Console.Write($"Tools.GetJsonString 地址:{jsonPath}不存在.....");
                return "";
            }
        }

        /// <summary>
        /// 把字符转成utf8  byte[] 
        /// </summary>
        /// <param name="strUnicode"></param>
        /// <returns></returns>
        public static  byte[] DefaultStringToUtf8Byte(string strUnicode)
        {
            // Null input returns null instead of letting Encoding.GetBytes throw.
            if (strUnicode ==null)
            {
                return null ;
            }
            return Encoding.UTF8.GetBytes(strUnicode);
        }


        /// <summary>
        /// c#默认编码转utf8编码
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetUTF8String(string str)
        {
            byte[] bytes = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(bytes);
        }


        /// <summary>
        ///  把utf8字符byte[]  转成默认编码的字符
        /// </summary>
        /// <returns></returns>
        public static string Utf8ByteToDefaultString(byte[] byteUtf8)
        {

            int length = byteUtf8.Length;
            // The scan stops at the first zero byte and treats the buffer as a terminated string:
            // for bytes {65, 66, 0, 67}, length becomes 2 and only the first two bytes are
            // converted. With no zero byte, the whole array is used, and a null array throws on
            // Length.
            for (int i = 0; i < byteUtf8.Length; i++)
            {
                if (byteUtf8[i] == 0)
                {
                    length = i++;
                    break;
                }
            }
            // Encoding.Convert decodes the UTF-8 prefix and re-encodes it in the default encoding,
            // and those bytes are then read back as a string.
            byte[] byteGBK = Encoding.Convert(Encoding.UTF8, Encoding.Default, byteUtf8, 0, length);
            return Encoding.Default.GetString(byteGBK, 0, byteGBK.Length);
        }
    }
}
