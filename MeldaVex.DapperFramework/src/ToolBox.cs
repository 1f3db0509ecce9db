/*
 * Static helpers turn any object into a value of one type. Each helper goes through ToString
 * first, so null becomes an empty string before parsing.
 */
using System;

namespace MeldaVex.DapperFramework
{
    /// <summary>
    /// 系统工具箱
    /// </summary>
    public class ToolBox
    {
        #region String类型的转换
        /// <summary>
        /// String类型的转换
        /// </summary>
        public static string ToString(object obj)
        {
            // Null maps to an empty string, so every To* helper below parses "" and returns its
            // zero value for null input.
            if (obj == null)
            {
                return string.Empty;
            }

            return obj.ToString();
        }

        #endregion

        #region Integer类型的转换
        /// <summary>
        /// Integer类型的转换
        /// </summary>
        public static int ToInt(object obj)
        {
            int retVal = 0;

            // TryParse sets retVal to 0 on failure, so null, "abc", "3.5" and values outside the
            // int range all give 0.
            int.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region Long类型的转换
        public static long ToLong(object obj)
        {
            long retVal = 0;

            // Same rule as ToInt, with the long range.
            long.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region Boolean类型的转换
        /// <summary>
        /// Boolean类型的转换
        /// </summary>
        public static bool ToBoolean(object obj)
        {
            bool retVal = false;
            // bool.TryParse accepts only "True" or "False" in any letter case, so "1" or "yes"
            // gives false.
            bool.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region Float类型的转换
        /// <summary>
        /// Float类型的转换
        /// </summary>
        public static float ToFloat(object obj)
        {
            float retVal = 0.0F;
            // Parsing uses the current culture's number format, so a separator that culture does
            // not expect gives 0.
            float.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region Decimal类型的转换
        /// <summary>
        /// Decimal类型的转换 无效将返回0
        /// </summary>
        public static decimal ToDecimal(object obj)
        {
            decimal retVal = 0.0m;

            decimal.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region 格式化为千分位
        /// <summary>
        /// 格式化为千分位
        /// </summary>
        public static string ClearZero(float f)
        {
            // The float is truncated to its integer part by cutting the text at the first '.',
            // then shown with group separators. For example, 12345.67f becomes "12345.67", then
            // "12345", then "12,345" under a culture that groups with ','.
            string t = f.ToString();
            if (t.IndexOf(".") > -1)
            {
                t = t.Substring(0, t.IndexOf("."));
            }
            // The "#,#" format prints no digits for zero, so any input that ends up as 0 returns
            // an empty string.
            return string.Format("{0:#,#}", ToInt(t));
        }
        #endregion

        #region Double类型的转换
        /// <summary>
        /// Double类型的转换
        /// </summary>
        public static double ToDouble(object obj)
        {
            double retVal = 0.0D;
            double.TryParse(ToString(obj), out retVal);
            return retVal;
        }
        #endregion

        #region 获取当前时间
        /// <summary>
        /// 获取当前时间
        /// </summary>        
        public static DateTime GetNowDateTime()
        {
            // Returns the local clock time, not UTC.
            return System.DateTime.Now;
        }
        #endregion

    }
}
