/*
 * Returns the DescriptionAttribute text of an enum value, falling back to ToString when the member
 * has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace UniversalDeviceManager.Extensions
{
    public static class EnumExtension
    {
        public static string GetDescription(this Enum enumElement)
        {
            // A value with no single member name finds no member and returns its ToString text.
            // Examples are an undefined number or a combined flags value.
            MemberInfo[] memInfo = enumElement.GetType().GetMember(enumElement.ToString());

            if (memInfo != null
                && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null
                    && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return enumElement.ToString();
        }
    }
}
