using Newtonsoft.Json;

namespace TImSdk
{
    public static class  JsonExtension
    {

        /// <summary>
        ///  对象转成json字符
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToJsonString<T>(this T value)
        {
            // Uses default settings: null members are written and no type names are emitted.
            return JsonConvert.SerializeObject(value);
        }


        /// <summary>
        /// json字符转成对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T StringToObject<T>(this string value)
        {
            // Malformed JSON throws, and nothing is caught here.
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
