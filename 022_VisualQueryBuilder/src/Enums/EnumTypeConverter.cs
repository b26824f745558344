/*
 * Lets an enum be shown and entered by its display text. ConvertTo finds the field named after the
 * value and returns its EnumDisplayName. ConvertFrom scans the public static fields for a display
 * name equal to the text. When no attribute matches, both fall back to the name-based conversion
 * of EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace VisualQueryBuilder.Enums
{
    /// <summary>
    /// Converts enum members to and from the text of their EnumDisplayName; members without one
    /// use their name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                // Enum.GetName gives null for a value with no named member. The empty name then
                // finds no field, and the base conversion handles the value.
                FieldInfo field = EnumType.GetField(Enum.GetName(EnumType, value) ?? string.Empty);
                var attribute = field?.GetCustomAttribute<EnumDisplayNameAttribute>();
                if (attribute != null)
                    return attribute.DisplayName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // The comparison is exact and case-sensitive, and it returns the first
                    // matching field.
                    if (field.GetCustomAttribute<EnumDisplayNameAttribute>()?.DisplayName == text)
                        return field.GetValue(null);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
