/*
 * Reads the DescriptionAttribute text of an enum value through reflection and falls back to the
 * value's name when there is no attribute. The Enum overload and the generic overload share the
 * same lookup, and the Int32 overload turns a number into enum T before handing it to the generic
 * one.
 */
namespace TImSdk.Util
{
    using System;
    using System.Reflection;
    using System.ComponentModel;

    public static class EnumExtension
    {
        /// <summary>
        /// 根据枚举获取字符描述
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this Enum enumValue)
        {
            string value = enumValue.ToString();
            // GetField finds nothing for a value with no named member, whose ToString is just
            // digits, so those digits are returned. For values shared by several names, such as
            // value 2 of TIMConvType, ToString may return the alias that has no Description, and
            // that alias is returned.
            FieldInfo field = enumValue.GetType().GetField(value);
            if (field == null)
                return value;
            object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return value;
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        /// <summary>
        /// 根据枚举获取字符描述
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription<T>(this T enumValue)
        {
            string value = enumValue.ToString();
            // T is unconstrained, so any argument goes through this lookup, and a null reference
            // throws when ToString is called.
            FieldInfo field = enumValue.GetType().GetField(value);
            if (field == null)
                return value;
            object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            if (objs.Length == 0)    //当描述属性没有时，直接返回名称
                return value;
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;
        }

        public static string GetEnumDescription<T>(this Int32 value)
        {
            var type = typeof(T);
            // A non-enum T returns a fixed message string instead of throwing.
            if (!type.IsEnum)
            {
                return "T must be an enumerated type";
            }
            // Enum.ToObject accepts numbers with no defined member: 7 as CallStatus becomes a
            // value whose name is "7", so "7" is returned.
            var enumValue = (T)Enum.ToObject(type, value);
            return GetEnumDescription<T>(enumValue);
        }

    }
}
