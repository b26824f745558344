using System;
using System.ComponentModel;

namespace PRIVARA.Common
{
    /// <summary>
    /// Extension methods that act on objects of type Enum.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Get the description attribute value (if found) on an enumeration value.
        /// If the description attribute isn't found, then the value of the enumeration
        /// is used.
        /// </summary>
        /// <typeparam name="T">Enumeration type</typeparam>
        /// <param name="enumerationValue">The enumeration value</param>
        /// <returns>The description text</returns>
        public static string GetDescription<T>(this T enumerationValue)
            where T : struct
        {
            Type type = enumerationValue.GetType();
            // The struct constraint admits any value type, so the enum check happens at run time.
            if (!type.IsEnum)
            {
                throw new ArgumentException("enumerationValue must be of Enum type", "enumerationValue");
            }
 
            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            System.Reflection.MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            // Combined flags or undefined numbers produce names like "A, B" or "5". These match no
            // member and fall through to ToString.
            if (memberInfo != null && memberInfo.Length > 0)
            {
                // Only the first matching member and its first attribute count, and inherited
                // attributes are ignored.
                object[] attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
 
                if (attrs != null && attrs.Length > 0)
                {
                    //Pull out the description value
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum value.
            return enumerationValue.ToString();
        }
    }
}
