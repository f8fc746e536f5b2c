/*
 * Extension that gets an enum value's display text from its DescriptionAttribute and falls back to
 * the value's name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace DeviceViewer.Expansion
{
    public static class EnumDescriptionExtension
    {
        /// <summary>
        /// Получить описание значения перечисления.
        /// </summary>
        public static string GetDescription(this Enum enumElement)
        {
            // For a combined flags value or an undefined number, ToString gives no single member
            // name, so no member is found and the same string is returned.
            MemberInfo[] memInfo = enumElement.GetType().GetMember(enumElement.ToString());

            if (null != memInfo && memInfo.Length > 0)
            {
                // Only the first DescriptionAttribute is used. Inherited attributes are not looked
                // up.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (null != attrs && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumElement.ToString();
        }
    }
}
